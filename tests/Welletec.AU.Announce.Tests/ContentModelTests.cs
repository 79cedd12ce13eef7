using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace Welletec.AU.Announce.Tests
{
    public class ContentModelTests : IDisposable
    {
        private readonly string root = Directory.CreateTempSubdirectory("announce-server").FullName;
        private readonly string cache = Directory.CreateTempSubdirectory("announce-cache").FullName + Path.DirectorySeparatorChar;
        private readonly string address = "http://127.0.0.1:" + FreePort();
        private readonly ContentServer.ContentServer server;

        public ContentModelTests()
        {
            Directory.CreateDirectory(Path.Combine(root, "announce"));
            File.WriteAllBytes(Path.Combine(root, "announce", "a1.png"), new byte[] { 1, 2, 3 });
            WriteList("[{\"FileName\":\"a1.png\",\"Title\":\"Выпуск\",\"Body\":\"Текст\",\"Link\":\"https://example.org\"}]");
            server = new ContentServer.ContentServer(address + "/", root);
            server.Start();
        }

        public void Dispose()
        {
            server.Dispose();
            Directory.Delete(root, true);
            Directory.Delete(cache, true);
        }

        private void WriteList(string json)
        {
            File.WriteAllText(Path.Combine(root, "announce", "announce.json"), json);
        }

        private ContentModel Load(string serverAddress)
        {
            ContentModel model = new ContentModel { ServerAddress = serverAddress, AgentID = "agent" };
            model.LoadContent(cache);
            return model;
        }

        [Fact]
        public void NewListIsDownloadedAndSaved()
        {
            ContentModel model = Load(address);

            Assert.False(model.IsHTTPError);
            Assert.True(model.IsUpdateContent);
            Content content = Assert.Single(model.LocalContent);
            Assert.Equal("Выпуск", content.Title);
            Assert.True(content.IsChecked);
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(cache + "a1.png"));
            Assert.True(File.Exists(cache + "announce_new.json"));
        }

        [Fact]
        public void OnlyAChangedListIsNew()
        {
            Load(address);

            Assert.False(Load(address).IsUpdateContent);

            WriteList("[{\"FileName\":\"a1.png\",\"Title\":\"Выпуск 2\",\"Body\":\"Текст\",\"Link\":\"https://example.org\"}]");
            Assert.True(Load(address).IsUpdateContent);
        }

        [Fact]
        public void SavedListIsKeptWhenTheServerIsDown()
        {
            Load(address);
            server.Dispose();

            ContentModel model = Load(address);

            Assert.True(model.IsHTTPError);
            Assert.False(model.IsUpdateContent);
            Assert.Equal("Выпуск", Assert.Single(model.LocalContent).Title);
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
