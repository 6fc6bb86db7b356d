namespace ZALNOLIA.Surpass.SecureClient.IoC
{
    public interface IBootstrapper
    {
        T Resolve<T>();
    }
}
