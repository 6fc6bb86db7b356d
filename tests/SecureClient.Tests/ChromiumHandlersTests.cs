using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading;
using System.Windows.Forms;
using CefSharp;
using SecureClientCore;
using SecureClientCore.Data.Services.Documents;
using SecureClientCore.Enums;
using SecureClientCore.ExternalTools;
using SecureClientCore.Local;
using SecureClientCore.Logging;
using SecureClientCore.Utility;
using ZALNOLIA.Surpass.SecureClient.ExternalTools.WebBrowserControl;
using Xunit;

namespace SecureClient.Tests
{
    /// <summary>
    /// The delivery's content requests (getcontent.ashx) in a browser of the client (an HTML-resilience source material,
    /// made by WebBrowserControlFactory) are answered by the client's own handlers (SecureClientResourceHandlerFactory,
    /// AshxGetContentRequestHandler) from the local exam's item folders and the style profile folder, not by the network.
    /// </summary>
    public class ChromiumHandlersTests : IClassFixture<SharedUiThread>
    {
        // nothing listens there: only the client's handlers can answer
        private const string DeliveryServer = "http://127.0.0.1:1/delivery/getcontent.ashx?";
        private const string ItemId = "3456P7890";
        private const string ItemVersion = "12";

        private static readonly string BaseDirectory = AppDomain.CurrentDomain.BaseDirectory;
        private static readonly string ItemFolder = Path.Combine(BaseDirectory, "ItemContent", ItemId + "_" + ItemVersion);

        private readonly SharedUiThread _ui;

        public ChromiumHandlersTests(SharedUiThread ui)
        {
            _ui = ui;
        }

        static ChromiumHandlersTests()
        {
            Directory.CreateDirectory(ItemFolder);
            File.WriteAllText(Path.Combine(ItemFolder, "notes.txt"), "Item notes for the candidate");
            string styleProfile = Path.Combine(BaseDirectory, "StyleProfiles", "abc", "7");
            Directory.CreateDirectory(styleProfile);
            File.WriteAllText(Path.Combine(styleProfile, "style.css"), "body { color: #123456; }");
            File.WriteAllText(Path.Combine(BaseDirectory, "secret.txt"), "secret-content");
        }

        [Theory]
        [InlineData("iid=" + ItemId + "&iv=" + ItemVersion + "&file=notes.txt", "Item notes for the candidate")]
        [InlineData("sid=7&suffix=abc&file=style.css", "body { color: #123456; }")]
        public void A_content_request_is_answered_from_the_local_item_or_style_profile_folder(string query, string content)
        {
            var page = OpenInToolBrowser(DeliveryServer + query);

            Assert.Equal(CefErrorCode.None, page.Error);
            Assert.Equal(200, page.Status);
            Assert.Contains(content, page.Text);
        }

        [Theory]
        [InlineData("iid=" + ItemId + "&iv=" + ItemVersion + "&file=..%5C..%5Csecret.txt")]
        [InlineData("sid=7&suffix=abc&file=..%5C..%5C..%5Csecret.txt")]
        [InlineData("sid=..&suffix=.&file=secret.txt")]
        public void A_content_request_leading_out_of_its_folder_gets_nothing(string query)
        {
            var page = OpenInToolBrowser(DeliveryServer + query);

            Assert.DoesNotContain("secret-content", page.Text);
        }

        [Fact]
        public void An_app_media_request_is_answered_with_the_named_file_of_the_media_folder()
        {
            string mediaFolder = BaseDirectory + @"SecureClient\Dependencies\NextGen\Media\";
            Directory.CreateDirectory(Path.GetDirectoryName(mediaFolder));
            File.WriteAllText(mediaFolder + "caption.txt", "Caption of the media");

            var page = OpenInToolBrowser("sec://app-media/caption.txt");

            Assert.Equal(200, page.Status);
            Assert.Contains("Caption of the media", page.Text);
        }

        [Fact]
        public void A_local_file_outside_the_app_folder_is_not_served()
        {
            string outside = Path.Combine(Path.GetTempPath(), "outside-app-folder.txt");
            File.WriteAllText(outside, "outside-content");

            var page = OpenInToolBrowser(new Uri(outside).AbsoluteUri);

            Assert.Equal(404, page.Status);
            Assert.DoesNotContain("outside-content", page.Text);
        }

        /// <summary>
        /// Opens the address in a source material browser as the program makes one (HTML resilience: the client's
        /// resource handlers), with a local exam whose item folder is <see cref="ItemFolder"/>; waits for the page's
        /// end (loaded or failed) and returns what the browser shows.
        /// </summary>
        private (int Status, CefErrorCode Error, string Text) OpenInToolBrowser(string address)
        {
            var localExam = new Fake<ILocalExam>().On("GetItemContentPath", args => ItemFolder).Object;
            var communications = new Fake<ICommunications>().On("get_LocalExam", args => localExam).Object;
            var settings = new ToolSettings(ToolType.DisplayMedia, "source-material")
            {
                MediaType = ExternalToolMediaType.Html,
                IsHtmlResilience = true,
                InitialAddress = new ToolAddress(address, "Source material"),
                DockStyle = DockStyle.Fill
            };

            var done = new ManualResetEventSlim();
            int status = 0;
            CefErrorCode error = CefErrorCode.None;
            var control = _ui.Thread.Invoke(() =>
            {
                var browserControl = (ChromiumBrowserWrapperControl)WebBrowserControlFactory.Instance.CreateBrowserControl(settings,
                    Logger.GetInstance(), communications, new Fake<IHelperMethods>().Object, new Fake<IDocumentsService>().Object);
                browserControl.Browser.FrameLoadEnd += (sender, e) => { if (e.Url == address) { status = e.HttpStatusCode; done.Set(); } };
                browserControl.Browser.LoadError += (sender, e) => { if (e.FailedUrl == address) { error = e.ErrorCode; done.Set(); } };
                var window = new Form { Text = "Source material" };
                window.Controls.Add(browserControl);
                window.Show();
                return browserControl;
            });

            Assert.True(done.Wait(TimeSpan.FromSeconds(20)), "no answer for " + address);
            string text = _ui.Thread.Invoke(() => string.Join(Environment.NewLine, control.Browser.Controls.OfType<TextBox>().Select(t => t.Text)));
            return (status, error, text);
        }

        /// <summary>One of the core's large interfaces answering only the members a test names (getters as "get_Name").</summary>
        internal sealed class Fake<T> : RealProxy where T : class
        {
            private readonly Dictionary<string, Func<object[], object>> _members = new Dictionary<string, Func<object[], object>>();

            public Fake() : base(typeof(T))
            {
            }

            public T Object => (T)GetTransparentProxy();

            public Fake<T> On(string member, Func<object[], object> answer)
            {
                _members[member] = answer;
                return this;
            }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                if (!_members.TryGetValue(call.MethodName, out var answer))
                {
                    return new ReturnMessage(new NotSupportedException(typeof(T).Name + "." + call.MethodName + " was not expected"), call);
                }

                return new ReturnMessage(answer(call.Args), null, 0, call.LogicalCallContext, call);
            }
        }
    }

    /// <summary>One UI thread for all the cases of a test class (xunit class fixture).</summary>
    public sealed class SharedUiThread : IDisposable
    {
        internal UiThread Thread { get; } = new UiThread();

        public void Dispose()
        {
            Thread.Dispose();
        }
    }
}
