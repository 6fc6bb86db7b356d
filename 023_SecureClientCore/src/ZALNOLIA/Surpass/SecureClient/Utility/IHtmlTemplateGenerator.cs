namespace ZALNOLIA.Surpass.SecureClient.Utility
{
    public interface IHtmlTemplateGenerator
    {
        bool IsTemplate(string url);

        string GetHtml(string url);
    }
}
