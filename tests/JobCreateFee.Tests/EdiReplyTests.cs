namespace JobCreateFee.Tests
{
    public class EdiReplyTests
    {
        private static string Reply(string folder, string ucm)
        {
            string path = Path.Combine(folder, "reply-" + Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllText(path, "UNB+UNOC:3+CARRIER+FORWARDER+260101:1200+1'\r\nBGM+770+REPLY0001+9'\r\n" + ucm + "UNZ+1+1'");
            return path;
        }

        [Fact]
        public async Task JobBcEdiReply_MarksTheBookingReceivedAndMovesItsFile()
        {
            string db = JobTestHelper.Database("cargo", "insert into t_op_seae (编号, 业务编号) values ('SE0001', 'BH20260001'), ('SE0002', 'BH20260002')");
            string bcPath = JobTestHelper.TempFolder();
            string known = Reply(bcPath, "UCM+BH20260001+REPLY0001:D:95B:UN+1'\r\n");
            string noUcm = Reply(bcPath, "");

            await JobTestHelper.Run<JobBcEdiReply>(new Dictionary<string, object> { ["ConnectString"] = db, ["BcPath"] = bcPath });

            Assert.Equal("已接收", JobTestHelper.Scalar(db, "select 订舱状态 from t_op_seae where 编号='SE0001'"));
            Assert.Equal(DBNull.Value, JobTestHelper.Scalar(db, "select 订舱状态 from t_op_seae where 编号='SE0002'"));
            Assert.False(File.Exists(known));
            Assert.True(File.Exists(JobTestHelper.InBaseDirectory("BcTmp", Path.GetFileName(known))));
            Assert.True(File.Exists(noUcm));
        }
    }
}
