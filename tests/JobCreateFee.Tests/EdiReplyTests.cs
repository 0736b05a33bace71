/*
 * Drives the EDI reply jobs against folders of generated reply files and a cargo or d7 database,
 * then checks the status columns they set and where each file ends up. Reply wraps a test's
 * segments in a fixed UNB/BGM/UNZ envelope under a random file name. Archived first places a
 * same-named file in the job's archive folder under the base directory, so finding the new content
 * there shows that the move replaces an earlier copy. The VGM test fetches its files from a local
 * pyftpdlib process wrapped by FtpServer. Two theories pin down the element and component readers
 * of JobBcEdiReplyContrast, including the ? release character.
 */
using System.Data;
using System.Diagnostics;
using System.Net.Sockets;

namespace JobCreateFee.Tests
{
    public class EdiReplyTests
    {
        private static string Reply(string folder, string segments)
        {
            // The GUID in the name keeps files from different tests apart inside the shared
            // archive folders.
            string path = Path.Combine(folder, "reply-" + Guid.NewGuid().ToString("N") + ".txt");
            // Segments end with an apostrophe and a newline; some tests rewrite the file to CRLF
            // or strip the newlines to check that the jobs cope with each layout.
            File.WriteAllText(path, "UNB+UNOC:3+CARRIER+FORWARDER+260101:1200+1'\nBGM+770+REPLY0001+9'\n" + segments + "UNZ+1+1'");
            return path;
        }

        /// <summary>A file of the same name already in the job's archive folder, as a resent reply finds it.</summary>
        private static void Archived(string folder, string file)
        {
            // The archive folder is created under the application base directory, the same place
            // InBaseDirectory resolves files from.
            Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, folder));
            File.WriteAllText(JobTestHelper.InBaseDirectory(folder, Path.GetFileName(file)), "earlier copy");
        }

        private static Dictionary<string, object> Settings(string db, string pathKey, string path) =>
            new Dictionary<string, object> { ["ConnectString"] = db, [pathKey] = path };

        [Fact]
        public async Task JobBcEdiReply_MarksTheBookingReceivedAndMovesItsFile()
        {
            string db = JobTestHelper.Database("cargo", "insert into t_op_seae (编号, 业务编号) values ('SE0001', 'BH20260001'), ('SE0002', 'BH20260002')");
            string bcPath = JobTestHelper.TempFolder();
            string known = Reply(bcPath, "UCM+BH20260001+REPLY0001:D:95B:UN+1'\n");
            // This reply has no UCM segment, so it must stay in the folder while the known reply
            // is moved.
            string noUcm = Reply(bcPath, "");
            Archived("BcTmp", known);

            await JobTestHelper.Run<JobBcEdiReply>(Settings(db, "BcPath", bcPath));

            Assert.Equal("已接收", JobTestHelper.Scalar(db, "select 订舱状态 from t_op_seae where 编号='SE0001'"));
            Assert.Equal(DBNull.Value, JobTestHelper.Scalar(db, "select 订舱状态 from t_op_seae where 编号='SE0002'"));
            // The known reply leaves the folder and overwrites the earlier copy in BcTmp. SE0002,
            // which no reply names, keeps a null status.
            Assert.False(File.Exists(known));
            Assert.Contains("UCM+BH20260001", File.ReadAllText(JobTestHelper.InBaseDirectory("BcTmp", Path.GetFileName(known))));
            Assert.True(File.Exists(noUcm));
        }

        [Fact]
        public async Task JobSiEdiReply_MarksTheInstructionConfirmedAndMovesItsFile()
        {
            string db = JobTestHelper.Database("cargo", "insert into t_op_seae (编号, 业务编号) values ('SE0001', 'BH20260001')");
            string siPath = JobTestHelper.TempFolder();
            string file = Reply(siPath, "UCM+BH20260001+SI0001:D:95B:UN+1'\n");
            // Switching to CRLF line ends checks that the SI job still finds the UCM segment when
            // carriage returns are present.
            File.WriteAllText(file, File.ReadAllText(file).Replace("\n", "\r\n"));
            Archived("SiTmp", file);

            await JobTestHelper.Run<JobSiEdiReply>(Settings(db, "SiPath", siPath));

            Assert.Equal("已接收", JobTestHelper.Scalar(db, "select 确认状态 from t_op_seae where 编号='SE0001'"));
            Assert.Contains("UCM+BH20260001", File.ReadAllText(JobTestHelper.InBaseDirectory("SiTmp", Path.GetFileName(file))));
            // An empty source folder shows that the file was moved, not copied.
            Assert.Empty(Directory.GetFiles(siPath));
        }

        [Fact]
        public async Task UcmReaders_WithSeveralUcmSegmentsTheLastOneWins()
        {
            string cargo = JobTestHelper.Database("cargo", "insert into t_op_seae (编号, 业务编号) values ('SE0001', 'BH20260001'), ('SE0002', 'BH20260002')");
            string d7 = JobTestHelper.Database("d7", "insert into op_seae (BSNO, CUSTNO, BSSTATUS, FEESTATUS) values ('BS0001', 'BH20260001', 0, 0), ('BS0002', 'BH20260002', 0, 0)");
            // Puts two UCM segments in one file; all three jobs must act on the second order only.
            string twoUcm = "UCM+BH20260001+REPLY0001:D:95B:UN+1'\nUCM+BH20260002+REPLY0001:D:95B:UN+1'\n";
            string bcPath = JobTestHelper.TempFolder(), siPath = JobTestHelper.TempFolder(), d7Path = JobTestHelper.TempFolder();
            // Reply's return value is not kept, because each folder holds just one file.
            Reply(bcPath, twoUcm);
            Reply(siPath, twoUcm);
            Reply(d7Path, twoUcm);

            await JobTestHelper.Run<JobBcEdiReply>(Settings(cargo, "BcPath", bcPath));
            await JobTestHelper.Run<JobSiEdiReply>(Settings(cargo, "SiPath", siPath));
            await JobTestHelper.Run<JobD7BcEdiReply>(Settings(d7, "BcPath", d7Path));

            DataTable seae = JobTestHelper.Query(cargo, "select 编号, 订舱状态, 确认状态 from t_op_seae order by 编号");
            Assert.Equal(new object[] { "SE0001", DBNull.Value, DBNull.Value }, seae.Rows[0].ItemArray);
            Assert.Equal(new object[] { "SE0002", "已接收", "已接收" }, seae.Rows[1].ItemArray);
            // op_status gets a row only for BS0002, matching the cargo results.
            Assert.Equal("BS0002", JobTestHelper.Scalar(d7, "select group_concat(BSNO) from op_status"));
        }

        [Fact]
        public async Task JobD7BcEdiReply_RecordsTheStatusOfTheOrderFoundByCustno()
        {
            // BS0001's null BSSTATUS and FEESTATUS do not stop the job from matching it by CUSTNO.
            string db = JobTestHelper.Database("d7", "insert into op_seae (BSNO, CUSTNO, BSSTATUS, FEESTATUS) values ('BS0001', 'CUST0001', NULL, NULL), ('BS0002', 'CUST0002', 0, 0)");
            string bcPath = JobTestHelper.TempFolder();
            string file = Reply(bcPath, "UCM+CUST0001+REPLY0001:D:95B:UN+1'\n");
            string unknown = Reply(bcPath, "UCM+CUST9999+REPLY0002:D:95B:UN+1'\n");
            Archived("BcTmp", file);

            await JobTestHelper.Run<JobD7BcEdiReply>(Settings(db, "BcPath", bcPath));

            DataTable status = JobTestHelper.Query(db, "select BSNO, STATUS, ISCOMP, COMPOP from op_status");
            Assert.Single(status.Rows);
            // A single status row is written, with ISCOMP set to true and COMPOP set to ADMIN.
            Assert.Equal(new object[] { "BS0001", "订舱已接收", true, "ADMIN" }, status.Rows[0].ItemArray);
            Assert.Contains("UCM+CUST0001", File.ReadAllText(JobTestHelper.InBaseDirectory("BcTmp", Path.GetFileName(file))));
            // A reply whose CUSTNO matches no order is still moved to BcTmp, so the folder ends up
            // empty.
            Assert.True(File.Exists(JobTestHelper.InBaseDirectory("BcTmp", Path.GetFileName(unknown))));
            Assert.Empty(Directory.GetFiles(bcPath));
        }

        [Fact]
        public async Task JobVgmEdiReply_FetchesRepliesFromFtpAndMarksOnlyTheCompleteShipment()
        {
            // SE0001 has two containers and SE0002 has one; each of the two reply files confirms
            // one of SE0001's containers.
            string db = JobTestHelper.Database("cargo",
                "insert into t_op_seae (编号, 主提单号) values ('SE0001', 'MBLA0001'), ('SE0002', 'MBLB0002');" +
                "insert into t_op_ctn (编号, 箱号) values ('SE0001', 'TGHU1000001'), ('SE0001', 'TGHU1000002'), ('SE0002', 'TGHU2000001')");
            string ftpRoot = JobTestHelper.TempFolder();
            string ftpFolder = Path.Combine(ftpRoot, "vgm");
            Directory.CreateDirectory(ftpFolder);
            string[] names = { "vgm-" + Guid.NewGuid().ToString("N") + ".edi", "vgm-" + Guid.NewGuid().ToString("N") + ".edi" };
            // These files separate segments with apostrophes only, with no newlines.
            File.WriteAllText(Path.Combine(ftpFolder, names[0]), "UNH+1+CUSRES:D:99B:UN'RFF+BM:MBLA0001'RFF+EQ:TGHU1000001'UNT+4+1'");
            File.WriteAllText(Path.Combine(ftpFolder, names[1]), "UNH+1+CUSRES:D:99B:UN'RFF+BM:MBLA0001'RFF+EQ:TGHU1000002'UNT+4+1'");
            // Only the first name is archived in advance; both files must end up archived with
            // their new content.
            Archived("VgmTmp", names[0]);

            using (FtpServer ftp = new FtpServer(ftpRoot))
            {
                // FtpAddr is host and port, and FtpPath is relative to the server root, so the job
                // reads the files placed under ftpRoot/vgm.
                await JobTestHelper.Run<JobVgmEdiReply>(new Dictionary<string, object>
                {
                    ["ConnectString"] = db,
                    ["FtpAddr"] = "127.0.0.1:" + ftp.Port,
                    ["FtpPath"] = "vgm",
                    ["FtpUserName"] = FtpServer.User,
                    ["FtpPsw"] = FtpServer.Password,
                });
            }

            DataTable ctn = JobTestHelper.Query(db, "select 箱号, VGM状态 from t_op_ctn order by 箱号");
            // Each confirmed container is marked. SE0001 is marked as a whole because both of its
            // containers were confirmed, while SE0002, which has no reply, stays null.
            Assert.Equal(new object[] { "接收成功", "接收成功", DBNull.Value }, ctn.Rows.Cast<DataRow>().Select(r => r["VGM状态"]));
            DataTable seae = JobTestHelper.Query(db, "select VGM状态 from t_op_seae order by 编号");
            Assert.Equal(new object[] { "接收成功", DBNull.Value }, seae.Rows.Cast<DataRow>().Select(r => r[0]));
            // The FTP folder is empty afterwards, so the job removes each file from the server.
            Assert.Empty(Directory.GetFiles(ftpFolder));
            Assert.All(names, n => Assert.Contains("RFF+BM:MBLA0001", File.ReadAllText(JobTestHelper.InBaseDirectory("VgmTmp", n))));
        }

        [Fact]
        public async Task JobBcEdiReplyContrast_QueuesOneMailNamingEachDifference()
        {
            // The employee row links an order's 操作员 to a mail address, Mail_Send_Smtp supplies the
            // SmtpConfig value, and t_code_ctn maps local container codes to the EDI codes used in
            // the replies.
            string db = JobTestHelper.Database("cargo",
                "insert into t_sys_employee (姓名, 邮箱) values ('张三', 'zhangsan@example.com');" +
                "insert into Mail_Send_Smtp (GID) values ('SMTP01');" +
                "insert into t_code_ctn (代码, EDI代码) values ('40HC', '45G1'), ('20GP', '22G1');" +
                "insert into t_op_seae (编号, 主提单号, 操作员, 卸货代码, 目的地代码) values ('SE0001', 'MBL0001', '张三', 'USLAX', 'USLAX'), ('SE0002', 'MBL0002', '张三', 'USLAX', 'USLAX');" +
                "insert into t_op_ctn (编号, 代码, 数量) values ('SE0001', '40HC', 1), ('SE0001', '40HC', 1), ('SE0002', '20GP', 1)");
            string bcPath = JobTestHelper.TempFolder();
            // The matching reply has two 45G1 against SE0001's two 40HC rows and the same port, so
            // it raises no mail. The differing reply has 22G1 × 2 against a single 20GP and a
            // first LOC+11 of USLGB.
            string matching = Reply(bcPath, "BGM+770+BK0001+9+AP'RFF+BN:MBL0001'LOC+11+USLAX:181:6:LOS ANGELES'EQD+CN++45G1+2'EQN+2'");
            string differing = Reply(bcPath, "BGM+770+BK0002+9+AP'RFF+BN:MBL0002'LOC+11+USLGB:181:6:LONG BEACH'LOC+11+USLAX:181:6:LOS ANGELES'EQD+CN++22G1+2'EQN+2'");
            // Stripping the newlines leaves segments separated only by apostrophes.
            File.WriteAllText(matching, File.ReadAllText(matching).Replace("\n", ""));
            File.WriteAllText(differing, File.ReadAllText(differing).Replace("\n", ""));

            await JobTestHelper.Run<JobBcEdiReplyContrast>(Settings(db, "BcPath", bcPath));

            DataTable mail = JobTestHelper.Query(db, "select SendTo, Title, Body, SendStatus, SmtpConfig from Mail_Send");
            Assert.Single(mail.Rows);
            Assert.Equal("zhangsan@example.com", mail.Rows[0]["SendTo"]);
            Assert.Contains("MBL0002", (string)mail.Rows[0]["Title"]);
            // Each difference is a line holding the order's value, four dashes and then the
            // reply's value. The port line reports USLGB, the first LOC+11, even though a later
            // LOC+11 matches.
            Assert.Equal("\r\n集装箱不一致:22G1*1----22G1*2\r\n卸货港代码不一致:USLAX----USLGB", mail.Rows[0]["Body"]);
            Assert.Equal("SMTP01", mail.Rows[0]["SmtpConfig"]);
            // Both files leave the folder, including the one that raised no mail.
            Assert.Empty(Directory.GetFiles(bcPath));
        }

        /// <summary>
        /// Positions count from 1, with the tag at position 1, and ?+ and ?' are read as literal
        /// characters. A position past the last element gives an empty result, and so does position
        /// 1 of a segment that has no +.
        /// </summary>
        [Theory]
        [InlineData("RFF+BN?+X:1+Y", 2, "BN+X:1")]
        [InlineData("FTX+AAA+?'QUOTED?'+Z", 3, "'QUOTED'")]
        [InlineData("BGM+770+BK0001+9+AP", 6, "")]
        [InlineData("BGM", 1, "")]
        public void GetPosStringplus_ReadsTheElementWithReleasedCharacters(string segment, int pos, string expected)
        {
            Assert.Equal(expected, JobBcEdiReplyContrast.GetPosStringplus(segment, pos));
        }

        /// <summary>
        /// Components are split on unescaped colons and counted from 1, so ?: stays inside a
        /// component. Input without a colon gives an empty result, even for position 1.
        /// </summary>
        [Theory]
        [InlineData("USLAX?:X:181:6", 1, "USLAX:X")]
        [InlineData("USLAX:181?:6:LA", 2, "181:6")]
        [InlineData("O?'BRIEN:X", 1, "O'BRIEN")]
        [InlineData("USLAX", 1, "")]
        public void GetPosString_ReadsTheComponentWithReleasedCharacters(string element, int pos, string expected)
        {
            Assert.Equal(expected, JobBcEdiReplyContrast.GetPosString(element, pos));
        }

        /// <summary>Debian's pyftpdlib on a free loopback port, serving root with write access.</summary>
        private sealed class FtpServer : IDisposable
        {
            public const string User = "vgm";
            public const string Password = "vgmpass";
            private readonly Process process;

            public FtpServer(string root)
            {
                Port = JobTestHelper.FreePort();
                // The -w flag grants write permission, which the VGM test needs because it expects
                // the files to be deleted from the server.
                process = Process.Start(new ProcessStartInfo("/usr/bin/python3", $"-m pyftpdlib -i 127.0.0.1 -p {Port} -d {root} -u {User} -P {Password} -w")
                {
                    RedirectStandardError = true,
                    RedirectStandardOutput = true,
                });
                // Both pipes are read asynchronously so that a full output buffer cannot block the
                // server; the empty handler discards the error text.
                process.ErrorDataReceived += (s, e) => { };
                process.BeginErrorReadLine();
                process.BeginOutputReadLine();
                // Polls up to 100 times at 100 ms intervals, about ten seconds, until a TCP
                // connect succeeds; the first success returns from the constructor.
                for (int i = 0; i < 100; i++)
                {
                    try
                    {
                        using (new TcpClient("127.0.0.1", Port)) return;
                    }
                    catch (SocketException)
                    {
                        Thread.Sleep(100);
                    }
                }
                // Reached only when every connection attempt failed.
                throw new InvalidOperationException("the FTP server did not start");
            }

            public int Port { get; }

            public void Dispose()
            {
                // Killing the process and waiting for it to exit ensures the server has stopped
                // before the test inspects the FTP folder.
                process.Kill();
                process.WaitForExit();
            }
        }
    }
}
