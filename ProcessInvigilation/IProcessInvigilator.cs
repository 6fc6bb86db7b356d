namespace ProcessInvigilation
{
    public interface IProcessInvigilator
    {
        bool IsRunning { get; }

        bool ProcessInvigilation { get; }

        int ProcessRefreshDelay { get; }

        bool Start();

        bool Stop();
    }
}
