/*
 * Drives MainViewModel and Utility.GetVersion. Each database test wraps its work in a
 * TestDatabase, so the view model and the rows inserted through DBHelper.Instance meet in fresh
 * main and archive files built from the shipped script. The version test needs no database.
 * Instead it serves one HTTP reply from a loopback listener, then calls again once nothing
 * listens.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Claim_Management.Library;
using Claim_Management.ViewModel;
using ClaimManagementLib.Model;
using Dapper;
using Xunit;

namespace ClaimManagement.Tests
{
    public class MainViewModelTests
    {
        [Fact]
        public void TotalClaimsCountsTheClaimsAndLoadContentReadsTheSettings()
        {
            using (new TestDatabase())
            {
                // The view model is built before the two claims are inserted, so the count of 2
                // shows that TotalClaims reads the table when asked, not at construction.
                var vm = new MainViewModel();
                DBHelper.Instance.DBFactory.Insert(new Claim_Details { ref_no = "R1" });
                DBHelper.Instance.DBFactory.Insert(new Claim_Details { ref_no = "R2" });
                Assert.Equal(2, vm.TotalClaims);
                vm.LoadContent();
                // The expected password and version are those that the database script stores in
                // the single Master_Settings row.
                Assert.Equal("admin", vm.MasterSettings.Password);
                Assert.Equal("2.0.0.0", vm.MasterSettings.SystemVersion);
            }
        }

        [Fact]
        public void ARegisterCodeIsRefusedAndAStoredLicenceDoesNotRegister()
        {
            using (new TestDatabase())
            {
                var vm = new MainViewModel();
                vm.RegisterApp("ABCD-1234-EFGH");
                Assert.False(vm.isRegistered());
                // A refused code must not be written to the settings row either, so LicenceNo
                // stays null.
                Assert.Null(DBHelper.Instance.DBFactory.GetList<Master_Settings>().Single().LicenceNo);

                // Writing the same code straight into the table and reloading shows that a stored
                // licence alone still leaves isRegistered false.
                DBHelper.Instance.DBFactory.Execute("update Master_Settings set LicenceNo = 'ABCD-1234-EFGH'");
                vm.LoadContent();
                Assert.False(vm.isRegistered());
            }
        }

        [Fact]
        public void ArchiveVerifyCreatesAMissingArchiveWithTheSchema()
        {
            using (new TestDatabase())
            {
                // The archive connection is closed first so the file is not held open when it is
                // deleted.
                DBHelper.Instance.DBFactoryArchive.Close();
                File.Delete(DBHelper.Instance.SqliteDBArchivePath);
                new MainViewModel().ArchiveVerify();
                // Counting a named column fails if the table lacks that column. A result of 0
                // therefore shows the recreated archive has Valuation_Details with
                // Recommented3_Amount and no rows.
                Assert.Equal(0, DBHelper.Instance.DBFactoryArchive.ExecuteScalar<int>("select count(Recommented3_Amount) from Valuation_Details"));
            }
        }

        [Fact]
        public void GetVersionReturnsWhatTheAddressAnswersAndEmptyWhenNothingAnswers()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Task server = Task.Run(() =>
            {
                using (var client = listener.AcceptTcpClient())
                using (var stream = client.GetStream())
                {
                    var reader = new StreamReader(stream);
                    // The request is read up to the blank line that ends its headers before the
                    // reply is written.
                    while (reader.ReadLine().Length > 0) { }
                    byte[] reply = Encoding.ASCII.GetBytes("HTTP/1.0 200 OK\r\nContent-Length: 7\r\nConnection: close\r\n\r\n2.1.0.0");
                    stream.Write(reply, 0, reply.Length);
                }
            });
            Assert.Equal("2.1.0.0", Utility.Instance.GetVersion("http://127.0.0.1:" + port + "/appcast.xml"));
            server.Wait();
            listener.Stop();
            // With the listener stopped, nothing answers the second call, and an empty string is
            // expected instead of an exception.
            Assert.Equal("", Utility.Instance.GetVersion("http://127.0.0.1:" + port + "/appcast.xml"));
        }
    }
}
