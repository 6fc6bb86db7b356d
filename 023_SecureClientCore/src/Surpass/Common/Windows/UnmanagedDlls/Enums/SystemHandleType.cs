namespace Surpass.Common.Windows.UnmanagedDlls.Enums
{
    /// <summary>
    /// Object types in the order of HandleTools' type tokens.
    /// </summary>
    public enum SystemHandleType
    {
        Unknown = 0,
        Process = 2,
        Timer,
        Type,
        Thread,
        KeyedEvent,
        Mutant,
        Section,
        Event,
        WaitablePort,
        Semaphore,
        WindowStation,
        Desktop,
        File,
        Token,
        Job,
        AlpcPort,
        EtwRegistration,
        TpWorkerFactory,
        IoCompletion,
        UserApcReserve,
        IRTimer,
        DebugObject,
        TmTx,
        TmRM,
        Session
    }
}
