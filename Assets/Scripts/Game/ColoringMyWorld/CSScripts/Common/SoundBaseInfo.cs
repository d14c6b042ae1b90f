namespace Game.ColoringMyWorld.CSScripts.Common
{
    /// <summary>One row of the Sound table as WJSound2D plays it.</summary>
    public class SoundBaseInfo
    {
        public string key;
        public float Delay;
        public float Volume;
        public bool IsLoop;
        public string PlayMode;
        public string MutexSoundID;
        public string MutexAndStopSoundID;
        public string Name;
    }
}
