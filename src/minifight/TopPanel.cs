/*
 * Leaderboard panel backed by a SQLite file in StreamingAssets. Each row of the Top table becomes
 * one entry in ranklist (Name, Score) and one in ranklist2 (Name2, Score2), both with the same ID.
 * The player's rank is the first position whose stored score is at or below theirs, so ties put
 * the player above stored entries. This search treats each list as sorted from high to low, in the
 * order the rows are read. Refresh fills the top01 rows with the whole board with the player
 * inserted, and the top02 rows with a window around the player. The other public methods return a
 * three-entry window or just the rank.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.IO;

namespace minifight
{
    /// <summary>
    /// 排行榜
    /// </summary>
    public class TopPanel : PanelBase
    {

        private static TopPanel _instance;
        public static TopPanel GetInstance()
        {
            if (_instance == null)
            {
                _instance = new TopPanel();
            }
            return _instance;
        }

        /// <summary>
        /// Row widgets built from the children of top01/grid and top02/grid, in child order.
        /// </summary>
        List<topinfoUI> toplist01 = new List<topinfoUI>();
        List<topinfoUI> toplist02 = new List<topinfoUI>();

        string filename;

        /// <summary>
        /// Rows are rebuilt from the grid children on every Init. The rank lists load only while
        /// ranklist is empty.
        /// </summary>
        public void Init(Transform t, string dbname)
        {
            transform = t;
            t.FindChild("quitbtn").GetComponent<Button>().onClick.AddListener(Close);

            filename = dbname;

            if (ranklist.Count == 0)
            {
                LoadTop();
            }

            toplist01.Clear();
            toplist02.Clear();

            Transform top01 = transform.FindChild("top01");
            if (top01)
            {
                Transform grid01 = top01.FindChild("grid");
                foreach (Transform row in grid01)
                {
                    topinfoUI ui = new topinfoUI();
                    ui.Init(row);
                    toplist01.Add(ui);
                }
            }

            Transform top02 = transform.FindChild("top02");
            if (top02)
            {
                Transform grid02 = top02.FindChild("grid");
                foreach (Transform row in grid02)
                {
                    topinfoUI ui = new topinfoUI();
                    ui.Init(row);
                    toplist02.Add(ui);
                }
            }

        }


        void Close()
        {
            Show(false);
        }

        /// <summary>
        /// 读取排行榜数据
        /// </summary>
        void LoadTop()
        {
            // Waits in a loop until the whole file is read, then hands the bytes to the SQLite
            // wrapper through a memory stream. If the read returns no bytes, both lists stay
            // empty.
            SQLiteDB db = new SQLiteDB();

            string url = Path.Combine(Application.streamingAssetsPath, filename);
            WWW www = new WWW(url);
            while (!www.isDone) { }
            if (www.bytes.Length > 0)
            {
                MemoryStream stream = new MemoryStream();
                stream.Write(www.bytes, 0, www.bytes.Length);
                db.OpenStream("stream2", stream);

                SQLiteQuery smt = new SQLiteQuery(db, "SELECT * FROM Top");

                while (smt.Step())
                {
                    TopInfo info = new TopInfo();
                    info.id = smt.GetInteger("ID");
                    info.name = smt.GetString("Name");
                    info.score = smt.GetInteger("Score");
                    ranklist.Add(info);

                    // The second board reuses the row's ID with the Name2 and Score2 columns, so
                    // the two lists always have the same length.
                    TopInfo info2 = new TopInfo();
                    info2.id = smt.GetInteger("ID");
                    info2.name = smt.GetString("Name2");
                    info2.score = smt.GetInteger("Score2");
                    ranklist2.Add(info2);
                }

                smt.Release();


                db.Close();
            }
            else { Debug.LogError("没有找到data"); }

            db.Close();
        }

        
        /// <summary>
        /// 刷新排行榜
        /// </summary>
        /// <param name="myname"></param>
        /// <param name="myscore"></param>
        public void Refresh(string myname,int myscore,int type=0)
        {
            if (type == 0)
            {
                transform.FindChild("top01/Type").GetComponent<Text>().text = "关卡数";
                transform.FindChild("top02/Type").GetComponent<Text>().text = "关卡数";
            }
            else
            {
                transform.FindChild("top01/Type").GetComponent<Text>().text = "击杀数";
                transform.FindChild("top02/Type").GetComponent<Text>().text = "击杀数";
            }
            // The default rank is one past the last entry, used when the score reaches no stored
            // score. For example, with scores 90, 70 and 50, myscore 70 gives rank 2 and myscore
            // 40 gives rank 4.
            int rankid =( type==0?ranklist.Count:ranklist2.Count) + 1;
            for (int i = 0; i < (type == 0 ? ranklist.Count : ranklist2.Count);i++ )
            {
                if (myscore >= (type == 0 ? ranklist[i].score : ranklist2[i].score))
                {
                    rankid = i + 1;
                    break;
                }
            }

            Debug.Log("自己排名" + rankid);

            int listid = 0;
            // The row at the player's rank shows the player, and every other row takes the next
            // stored entry, so stored entries from that rank on shift down one place. Each
            // non-player row reads entry listid, so the list needs at least as many entries as
            // there are non-player rows.
            for (int i = 0; i < toplist01.Count;i++ )
            {
                if ((i + 1) == rankid)
                {
                    toplist01[i].Refresh((i + 1), myname, myscore, true);
                }
                else
                {
                    toplist01[i].Refresh((i + 1), type == 0 ? ranklist[listid].name : ranklist2[listid].name, type == 0 ? ranklist[listid].score : ranklist2[listid].score, false);
                    listid++;
                }
            }


            if (toplist02.Count > 0)
            {
                List<TopInfo> infos = new List<TopInfo>();

                // Walks backward from the entry just above the player, collecting up to 9 entries,
                // then reverses them into rank order. For example, rank 15 collects indexes 13
                // down to 5. These entries keep their stored ID as their id.
                for (int i = rankid - 1 - 1; i >= 0; i--)
                {
                    infos.Add(type == 0 ? ranklist[i] : ranklist2[i]);
                    if (infos.Count >= 9)
                    {
                        break;
                    }
                }
                infos.Reverse();

                TopInfo selfinfo = new TopInfo();
                selfinfo.id = rankid;
                selfinfo.name = myname;
                selfinfo.score = myscore;
                infos.Add(selfinfo);

                for (int i = rankid - 1; i < (type == 0 ? ranklist.Count : ranklist2.Count); i++)
                {
                    TopInfo info = new TopInfo();
                    // Entries below the player get id i + 2, which is their rank once the player
                    // is inserted above them.
                    info.id = (i + 2);
                    info.name = type == 0 ? ranklist[i].name : ranklist2[i].name;
                    info.score = type == 0 ? ranklist[i].score : ranklist2[i].score;
                    infos.Add(info);

                    // The check comes after adding, so with 9 entries above plus the player
                    // already making 10, one entry below is still added.
                    if (infos.Count >= 10)
                    {
                        break;
                    }
                }

                // Reads infos by row index, so infos must hold at least as many entries as there
                // are top02 rows. The row whose id equals the rank is highlighted.
                for (int i = 0; i < toplist02.Count; i++)
                {
                    toplist02[i].Refresh(infos[i].id, infos[i].name, infos[i].score, infos[i].id == rankid);
                }
            }
        }

        public override void Show(bool b)
        {
            base.Show(b);
            if (b)
            {
                UIControl.GetInstance().addUI(transform.gameObject);
            }
            else
            {
                UIControl.GetInstance().closeUI(transform.gameObject);

                UIManager.GetInstance().OpenTopByCloseDetail();
            }
        }

        /// <summary>
        /// Parallel boards filled by LoadTop; index i of each comes from the same database row.
        /// </summary>
        List<TopInfo> ranklist = new List<TopInfo>();
        List<TopInfo> ranklist2 = new List<TopInfo>();


        /// <summary>
        /// 获取玩家的排名
        /// </summary>
        /// <param name="myname"></param>
        /// <param name="myscore"></param>
        /// <returns></returns>
        public List<TopInfo> getMyRankList(string myname, int myscore)
        {
            int rankid = ranklist.Count + 1;
            for (int i = 0; i < ranklist.Count; i++)
            {
                if (myscore >= ranklist[i].score)
                {
                    rankid = i + 1;
                    break;
                }
            }



            Debug.Log("自己排名" + rankid);

            List<TopInfo> infos = new List<TopInfo>();



            // If the player ties or beats a stored score (rank <= Count), only the entry directly
            // above is taken. If the player ranks last, up to 2 entries above are taken.
            for (int i = rankid - 1 - 1; i >= 0; i--)
            {
                infos.Add(ranklist[i]);
                if (rankid <= ranklist.Count)
                {
                    break;
                }
                if (infos.Count >= 2)
                {
                    break;
                }
            }
            infos.Reverse();

            TopInfo selfinfo = new TopInfo();
            selfinfo.id = rankid;
            selfinfo.name = myname;
            selfinfo.score = myscore;
            infos.Add(selfinfo);

            // Fills below the player up to 3 entries in total. With 10 stored entries, rank 5
            // gives the old 4th entry, the player, then the old 5th as rank 6. Rank 1 gives the
            // player then two entries below. Last place gives two entries above, then the player.
            for (int i = rankid - 1; i < ranklist.Count; i++)
            {
                TopInfo info = new TopInfo();
                info.id = (i + 2);
                info.name = ranklist[i].name;
                info.score = ranklist[i].score;
                infos.Add(info);

                if (infos.Count >= 3)
                {
                    break;
                }
            }

            return infos;
        }

        /// <summary>
        /// 获取玩家的排名
        /// </summary>
        /// <param name="myname"></param>
        /// <param name="myscore"></param>
        /// <returns></returns>
        public List<TopInfo> getMyRankList2(string myname, int myscore)
        {
            // Same three-entry window as getMyRankList, taken from ranklist2.
            int rankid = ranklist2.Count + 1;
            for (int i = 0; i < ranklist2.Count; i++)
            {
                if (myscore >= ranklist2[i].score)
                {
                    rankid = i + 1;
                    break;
                }
            }



            Debug.Log("自己排名" + rankid);

            List<TopInfo> infos = new List<TopInfo>();



            for (int i = rankid - 1 - 1; i >= 0; i--)
            {
                infos.Add(ranklist2[i]);
                if (rankid <= ranklist2.Count)
                {
                    break;
                }
                if (infos.Count >= 2)
                {
                    break;
                }
            }
            infos.Reverse();

            TopInfo selfinfo = new TopInfo();
            selfinfo.id = rankid;
            selfinfo.name = myname;
            selfinfo.score = myscore;
            infos.Add(selfinfo);

            for (int i = rankid - 1; i < ranklist2.Count; i++)
            {
                TopInfo info = new TopInfo();
                info.id = (i + 2);
                info.name = ranklist2[i].name;
                info.score = ranklist2[i].score;
                infos.Add(info);

                if (infos.Count >= 3)
                {
                    break;
                }
            }

            return infos;
        }


        /// <summary>
        /// 获取玩家的排名
        /// </summary>
        /// <param name="myscore"></param>
        /// <returns></returns>
        public int GetMyRank(int myscore)
        {
            // Uses the same rank search as Refresh. An empty list gives rank 1.
            int rankid = ranklist.Count + 1;
            for (int i = 0; i < ranklist.Count; i++)
            {
                if (myscore >= ranklist[i].score)
                {
                    rankid = i + 1;
                    break;
                }
            }

            return rankid;
        }

        /// <summary>
        /// 获取玩家的排名
        /// </summary>
        /// <param name="myscore"></param>
        /// <returns></returns>
        public int GetMyRank2(int myscore)
        {
            // Same search over ranklist2.
            int rankid = ranklist2.Count + 1;
            for (int i = 0; i < ranklist2.Count; i++)
            {
                if (myscore >= ranklist2[i].score)
                {
                    rankid = i + 1;
                    break;
                }
            }

            return rankid;
        }

    }
}
