/*
 * Runs the update client against an in-process anonymous FTP server over a temporary folder, and
 * checks document mirroring, database fetching, the application version and a refused login. The
 * constructor fills the server folder, takes a free loopback port, starts the server and waits
 * until it accepts connections. Dispose stops the server and deletes both folders. Each test
 * builds FTPclient instances from the shipped server rows pointed at that port, with a second
 * temporary folder as the local side.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using FubarDev.FtpServer;
using FubarDev.FtpServer.AccountManagement.Anonymous;
using FubarDev.FtpServer.FileSystem.DotNet;
using GUI.PDFs;
using Microsoft.Extensions.DependencyInjection;
using Torbedex.GlassConfigurator.QuavoTix;
using Xunit;

namespace Torbedex.GlassConfigurator.Tests
{
    /// <summary>
    /// The update check against an FTP server started on a free port of this machine over a
    /// folder: documents under PDFs/, a newer database under Database/ and an application version.
    /// </summary>
    public sealed class UpdateTests : IDisposable
    {
        private readonly string server = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        private readonly string local = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        private readonly ServiceProvider provider;
        private readonly int port;

        public UpdateTests()
        {
            Directory.CreateDirectory(Path.Combine(server, "PDFs", "Datasheets"));
            // The two documents hold 3000 and 5 bytes, 3005 in all, which the first test expects
            // as an UpdateSizeKB of 2.
            File.WriteAllBytes(Path.Combine(server, "PDFs", "Manual.pdf"), new byte[3000]);
            File.WriteAllText(Path.Combine(server, "PDFs", "Datasheets", "Float.pdf"), "float");
            Directory.CreateDirectory(Path.Combine(server, "Database"));
            // The empty file's name is the number a local creation value is checked against. The
            // shipped database's value finds an update, and passing that same number finds none.
            File.WriteAllText(Path.Combine(server, "Database", "20270101000000.txt"), "");
            File.Copy(Shipped.Database, Path.Combine(server, "Database", "Torbedex_Flachglas_Konfigurator_vNxt.db"));
            // The version is carried only by the file name, and the first test expects 120 from
            // it.
            File.WriteAllText(Path.Combine(server, "ApplicationVersion_1.2.0.txt"), "");

            // Binding to port 0 lets the system pick a free port, which is read and then released
            // for the FTP server to take.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();

            ServiceCollection services = new ServiceCollection();
            // The server folder is the file system root, so its PDFs and Database folders are what
            // the client lists.
            services.Configure<DotNetFileSystemOptions>(o => o.RootPath = server);
            services.Configure<FtpServerOptions>(o => { o.ServerAddress = "localhost"; o.Port = port; });
            services.AddFtpServer(b => b.UseDotNetFileSystem().EnableAnonymousAuthentication());
            // The shipped row's anonymous password is no mail address.
            services.AddSingleton<IAnonymousPasswordValidator, NoValidation>();
            provider = services.BuildServiceProvider();
            provider.GetRequiredService<IFtpServerHost>().StartAsync(CancellationToken.None).Wait();
            // The server listens a moment after it has started.
            for (int tries = 0; ; tries++)
            {
                try
                {
                    using (new TcpClient("localhost", port)) { }
                    break;
                }
                catch (SocketException) when (tries < 50)
                {
                    Thread.Sleep(100);
                }
            }
        }

        public void Dispose()
        {
            // The server is stopped before the folder it serves from is deleted.
            provider.GetRequiredService<IFtpServerHost>().StopAsync(CancellationToken.None).Wait();
            provider.Dispose();
            Directory.Delete(server, true);
            Directory.Delete(local, true);
        }

        // The shipped database's server row (localhost:2121, anonymous), pointed at the test's port.
        private List<FTPproperties> Servers()
        {
            // Keeps the text before the colon and puts the test's port after it.
            return Shipped.Controller().GetServers().Select(s => { s.FTPname = s.FTPname.Split(':')[0] + ":" + port; return s; }).ToList();
        }

        [Fact]
        public void NewDocumentsAreFoundAndDownloaded()
        {
            FTPclient ftp = new FTPclient(Servers(), local);
            Assert.Equal(120, ftp.CheckForNewApplicationUpdate());
            ftp.CheckForNewDocuments();
            Assert.True(ftp.HasUpdates);
            Assert.Equal(2, ftp.UpdateSizeKB);
            // Sync copies into the local folder, keeping the Datasheets subfolder.
            ftp.Sync();
            Assert.Equal(3000, new FileInfo(Path.Combine(local, "PDFs", "Manual.pdf")).Length);
            Assert.Equal("float", File.ReadAllText(Path.Combine(local, "PDFs", "Datasheets", "Float.pdf")));

            // Mirrored: nothing left to do, and a document the server no longer has is removed.
            File.WriteAllText(Path.Combine(local, "PDFs", "Old.pdf"), "old");
            FTPclient again = new FTPclient(Servers(), local);
            again.CheckForNewDocuments();
            again.Sync();
            Assert.False(File.Exists(Path.Combine(local, "PDFs", "Old.pdf")));
            // A third client confirms that nothing is left to fetch after the mirror.
            FTPclient upToDate = new FTPclient(Servers(), local);
            upToDate.CheckForNewDocuments();
            Assert.False(upToDate.HasUpdates);
        }

        [Fact]
        public void ANewerDatabaseIsFoundAndFetched()
        {
            // The local Database folder is made first, because the fetched file is written into
            // it.
            Directory.CreateDirectory(Path.Combine(local, "Database"));
            FTPclient ftp = new FTPclient(Servers(), local);
            ftp.CheckForNewDatabase(Shipped.Controller().GetDatabaseCreationDate(Shipped.Database));
            Assert.True(ftp.HasDatabaseUpdates);
            ftp.SyncDatabase();
            // The fetched file lands under a _new name and is compared by length with the shipped
            // file that the server copy came from.
            Assert.Equal(new FileInfo(Shipped.Database).Length, new FileInfo(Path.Combine(local, "Database", "Torbedex_Flachglas_Konfigurator_vNxt_new.db")).Length);

            FTPclient current = new FTPclient(Servers(), local);
            current.CheckForNewDatabase(20270101000000);
            Assert.False(current.HasDatabaseUpdates);
        }

        [Fact]
        public void ARefusedLoginFindsNoUpdates()
        {
            List<FTPproperties> servers = Servers();
            FTPproperties refused = servers[0];
            // Only the user name changes, so host and port stay right while the anonymous-only
            // server refuses the login.
            refused.FTPuser = "intruder";
            FTPclient ftp = new FTPclient(new List<FTPproperties> { refused }, local);
            // A refused login leaves Address null. Every check then reports nothing without
            // throwing: both flags are false and the version is 0.
            Assert.Null(ftp.Address);
            ftp.CheckForNewDatabase(0);
            ftp.CheckForNewDocuments();
            Assert.False(ftp.HasDatabaseUpdates);
            Assert.False(ftp.HasUpdates);
            Assert.Equal(0, ftp.CheckForNewApplicationUpdate());
        }
    }
}
