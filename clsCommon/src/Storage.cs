namespace FIRE
{
    /// <summary>
    /// Anything that data can be kept in: a database or a backup file.
    /// </summary>
    public abstract class Storage
    {
        public abstract string HumanName { get; }
        public abstract bool Open();
        public abstract bool Close(bool FlushData);
        public abstract bool Flush();
        public abstract bool IsOpen { get; }
    }
}
