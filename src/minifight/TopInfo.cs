/*
 * One leaderboard row holding an id, a name and a score.
 */
namespace minifight
{
    /// <summary>
    /// 排行榜信息
    /// </summary>
    public class TopInfo
    {
        public int id;
        public string name;
        public int score;
    }
}
