/*
 * Plays game audio loaded from Resources through three AudioSources added in Awake: a looping
 * background source, a looping boss-music source preloaded in Awake, and a source for one-shot
 * effects. Awake also publishes the component as Instance, so the last one to wake wins. Boss
 * music replaces normal background music rather than layering over it, and the pause and resume
 * methods act on both background sources together.
 */
using UnityEngine;

namespace minifight
{
    public class AudioManager : MonoBehaviour {

        private AudioSource audioSourceBg;
        private AudioSource audioSourceBg2;
        private AudioSource audioSourceEffect;

        public const string Click = "click";


        /// <summary>
        /// Sound names are appended to this prefix; for example, BGM0 loads mini/sound/bgm0.
        /// </summary>
        public const string AUDIO_PRE = "mini/sound/";
        public const string BGM0 = "bgm0";
        public const string BGM1 = "bgm1";
        public const string BGM_Night = "bgmNight";

        public const string GetItem = "getItem";
        public const string Player1Att = "player1att";
        public const string Player2Att = "player2att";
        public const string Player3Att = "player3att";
        public const string Recover = "recover";
        public const string Right = "right";
        public const string StunItem = "stunItem";
        public const string Wrong = "wrong";
        public const string PetAttack = "petAttack";
        public const string GetEquip = "getEquip";
        public const string Skill1 = "skill1";
        public const string Bomb = "bomb";

        public const string BGM_BOSS = "bossBgm";
        public const string CHEST = "chest";
        public const string DIE_OVER = "dieOver";
        public const string LEVEL_UP = "levelUp";
        public const string PROTECT = "protect";
        public const string WIN = "win";
        public const string ReLive = "relive";

        public static AudioManager Instance { get; private set; }

        void Awake () {
            Instance = this;
            audioSourceBg = gameObject.AddComponent<AudioSource>();
            audioSourceEffect = gameObject.AddComponent<AudioSource>();
            audioSourceBg2 = gameObject.AddComponent<AudioSource>();
            audioSourceBg2.clip = LoadMusic(BGM_BOSS);
            audioSourceBg2.volume = 1;
            audioSourceBg2.loop = true;
        }

        AudioClip LoadMusic(string audioName)
        {
            // Resources.Load returns null when nothing exists at the path.
            return Resources.Load<AudioClip>(AUDIO_PRE + audioName);
        }

        public void PlayBgMusic(string audioName, float volume = 1)
        {
            audioSourceBg.clip = LoadMusic(audioName);
            audioSourceBg.volume = volume;
            audioSourceBg.loop = true;
            audioSourceBg.Play();
        }

        public void StopBgMusic()
        {
            audioSourceBg.Stop();
            audioSourceBg2.Stop();
        }

        public void PlayBossMusic()
        {
            // Starts the boss track only if it isn't already playing, so repeated calls don't
            // restart it.
            audioSourceBg.Stop();
            if (!audioSourceBg2.isPlaying)
            {
                audioSourceBg2.Play();
            }
        }

        public void PauseBg(bool small = true)
        {
            // By default it only lowers both tracks to 0.35 volume, while false pauses them.
            // GoOnBg undoes either case and resets volume to 1, overriding any volume given to
            // PlayBgMusic.
            if (small)
            {
                audioSourceBg.volume = 0.35f;
                audioSourceBg2.volume = 0.35f;
            }
            else
            {
                audioSourceBg.Pause();
                audioSourceBg2.Pause();
            }
        }

        public void GoOnBg()
        {
            audioSourceBg2.UnPause();
            audioSourceBg.UnPause();
            audioSourceBg.volume = 1;
            audioSourceBg2.volume = 1;

        }

        public void PlayEffectMusic(string audioName, float delayTime = 0, float volume = 1)
        {
            // Each call reloads the clip and plays it over any effects already sounding.
            audioSourceEffect.PlayOneShot(LoadMusic(audioName), volume);
        }
    }
}
