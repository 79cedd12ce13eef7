using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Newtonsoft.Json;
using Xunit;

namespace Welletec.AU.PersonalNews.Tests
{
    public class PersonalNewsTests
    {
        private static PersonalNews Read(string json)
        {
            return JsonConvert.DeserializeObject<PersonalNews>(json, new PersonalNewsConverter());
        }

        [Fact]
        public void ConverterReadsAMessage()
        {
            PersonalNews news = Read("{\"Title\":\"Обновление\",\"CreationTime\":\"05.02.2024 10:30 +03:00\",\"ContentType\":1,\"Body\":\"Текст\",\"Link\":\"https://example.org/a\"}");

            Assert.Equal("Обновление", news.Title);
            Assert.Equal(new DateTimeOffset(2024, 2, 5, 10, 30, 0, TimeSpan.FromHours(3)).LocalDateTime, news.CreationTime);
            Assert.Equal(NewsContentType.Html, news.ContentType);
            Assert.Equal("Текст", news.Body);
            Assert.Equal("https://example.org/a", news.Link);
            Assert.True(news.IsPublished);
        }

        [Theory]
        [InlineData("^Скрыто", "05.02.2024 10:30 +03:00", "Скрыто")]
        [InlineData("Позже", "05.02.2999 10:30 +03:00", "Позже")]
        public void HiddenOrFutureMessageIsNotPublished(string title, string date, string shownTitle)
        {
            PersonalNews news = Read("{\"Title\":\"" + title + "\",\"CreationTime\":\"" + date + "\",\"ContentType\":\"Text\",\"Body\":\"\",\"Link\":\"\"}");

            Assert.Equal(shownTitle, news.Title);
            Assert.False(news.IsPublished);
        }

        [Fact]
        public void MessagesAreFetchedFromTheServer()
        {
            string root = Directory.CreateTempSubdirectory("news").FullName;
            Directory.CreateDirectory(Path.Combine(root, "personalnews"));
            File.WriteAllText(Path.Combine(root, "personalnews", "n1.json"), "{\"Title\":\"Первое\",\"CreationTime\":\"01.01.2024 09:00 +00:00\",\"ContentType\":\"Text\",\"Body\":\"Б\",\"Link\":\"\"}");
            File.WriteAllText(Path.Combine(root, "personalnews", "n2.json"), "{\"Title\":\"Второе\",\"CreationTime\":\"02.01.2024 09:00 +00:00\",\"ContentType\":\"Link\",\"Body\":\"Б\",\"Link\":\"\"}");
            string address = "http://127.0.0.1:" + FreePort();
            using (var server = new ContentServer.ContentServer(address + "/", root))
            {
                server.Start();
                PersonalNewsModel model = new PersonalNewsModel();

                Assert.True(model.GetConnection(address + "/personalnews.php", "agent"));
                var headers = model.GetNewsHeaders(address + "/personalnews.php", "agent");
                Assert.Equal(new[] { "/personalnews/n1.json", "/personalnews/n2.json" }, headers);

                FileInfo local = new FileInfo(Path.Combine(root, "n2.local.json"));
                Assert.True(model.GetNewsFile(address + headers[1], local));
                Assert.Equal("Второе", Read(File.ReadAllText(local.FullName)).Title);
            }
            Directory.Delete(root, true);
        }

        [Fact]
        public void HeadersAreReadFromAReplyWithoutDeclaredLength()
        {
            using (var server = new ChunkedReplyServer("/personalnews/n1.json*/personalnews/n2.json"))
            {
                var headers = new PersonalNewsModel().GetNewsHeaders(server.Address + "personalnews.php", "agent");
                Assert.Equal(new[] { "/personalnews/n1.json", "/personalnews/n2.json" }, headers);
            }
        }

        /// <summary>
        /// Answers every request with the given body, sent chunked, so the reply declares no length.
        /// </summary>
        private sealed class ChunkedReplyServer : IDisposable
        {
            private readonly HttpListener listener = new HttpListener();
            public readonly string Address = "http://127.0.0.1:" + FreePort() + "/";

            public ChunkedReplyServer(string body)
            {
                listener.Prefixes.Add(Address);
                listener.Start();
                System.Threading.Tasks.Task.Run(() =>
                {
                    while (listener.IsListening)
                    {
                        HttpListenerContext context;
                        try { context = listener.GetContext(); } catch { return; }
                        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(body);
                        context.Response.SendChunked = true;
                        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                        context.Response.Close();
                    }
                });
            }

            public void Dispose()
            {
                listener.Close();
            }
        }

        private static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
