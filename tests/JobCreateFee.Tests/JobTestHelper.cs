/*
 * Builds what the job tests run against. It provides a private in-memory Quartz scheduler that
 * fires one job and waits for it, throwaway folders, and databases created from schema scripts
 * plus seed SQL. It also provides query helpers and a free loopback port. Run adds its listener
 * before scheduling, so the job's completion cannot slip by, and it shuts the scheduler down
 * whether or not the wait succeeds.
 */
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using System.Net;
using System.Net.Sockets;
using Quartz;
using Quartz.Impl;
using Quartz.Impl.Matchers;

namespace JobCreateFee.Tests
{
    /// <summary>
    /// Runs a job as the program does: a real in-memory Quartz scheduler, the job's class with its
    /// JobDataMap settings, fired once and waited for.
    /// </summary>
    public static class JobTestHelper
    {
        public static async Task Run<TJob>(IDictionary<string, object> settings) where TJob : IJob
        {
            // The random instance name gives each run its own scheduler, since StdSchedulerFactory
            // shares schedulers by name. One worker thread is enough for the single job.
            NameValueCollection properties = new NameValueCollection
            {
                ["quartz.scheduler.instanceName"] = "test-" + Guid.NewGuid().ToString("N"),
                ["quartz.threadPool.threadCount"] = "1",
            };
            IScheduler scheduler = await new StdSchedulerFactory(properties).GetScheduler();
            JobKey key = new JobKey(typeof(TJob).Name);
            DoneListener done = new DoneListener();
            scheduler.ListenerManager.AddJobListener(done, KeyMatcher<JobKey>.KeyEquals(key));
            IJobDetail job = JobBuilder.Create<TJob>().WithIdentity(key).UsingJobData(new JobDataMap(settings)).Build();
            // The trigger has no repeat schedule, so it fires the job once, immediately.
            await scheduler.ScheduleJob(job, TriggerBuilder.Create().StartNow().Build());
            await scheduler.Start();
            try
            {
                // If the job does not finish within 120 seconds, WaitAsync throws TimeoutException
                // and the test fails.
                await done.Finished.Task.WaitAsync(TimeSpan.FromSeconds(120));
            }
            finally
            {
                // Shutdown(true) waits for a job that is still running before returning.
                await scheduler.Shutdown(true);
            }
        }

        /// <summary>
        /// Signals completion whether or not the job threw, because Quartz calls JobWasExecuted in
        /// both cases. Tests then judge a run by the data it left.
        /// </summary>
        private sealed class DoneListener : IJobListener
        {
            /// <summary>
            /// RunContinuationsAsynchronously keeps the awaiting test from resuming on the Quartz
            /// thread inside the listener call.
            /// </summary>
            public TaskCompletionSource<bool> Finished { get; } = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

            public string Name => "done";

            public Task JobToBeExecuted(IJobExecutionContext context, CancellationToken cancellationToken = default) => Task.CompletedTask;

            public Task JobExecutionVetoed(IJobExecutionContext context, CancellationToken cancellationToken = default) => Task.CompletedTask;

            public Task JobWasExecuted(IJobExecutionContext context, JobExecutionException jobException, CancellationToken cancellationToken = default)
            {
                // TrySetResult ignores a later call instead of throwing.
                Finished.TrySetResult(true);
                return Task.CompletedTask;
            }
        }

        /// <summary>A new folder under the system's temporary folder.</summary>
        public static string TempFolder()
        {
            string path = Path.Combine(Path.GetTempPath(), "jobtest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>A database made from a shipped schema script (cargo, d7, files); returns its connection string.</summary>
        public static string Database(string schema, string seed = "")
        {
            string connectString = "Data Source=" + Path.Combine(TempFolder(), schema + ".db");
            // The script is read from Sql/<schema>.sql in the test output folder. The seed follows
            // a ';' and both run as one batch, so the default empty seed creates only the schema.
            Execute(connectString, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Sql", schema + ".sql")) + ";" + seed);
            return connectString;
        }

        public static void Execute(string connectString, string sql)
        {
            using (SqlConnection connection = new SqlConnection(connectString))
            {
                connection.Open();
                new SqlCommand(sql, connection).ExecuteNonQuery();
            }
        }

        public static DataTable Query(string connectString, string sql)
        {
            DataTable table = new DataTable();
            // Fill opens and closes the connection itself.
            new SqlDataAdapter(sql, new SqlConnection(connectString)).Fill(table);
            return table;
        }

        /// <summary>
        /// Returns the first column of the first row; a query with no rows throws.
        /// </summary>
        public static object Scalar(string connectString, string sql) => Query(connectString, sql).Rows[0][0];

        public static int FreePort()
        {
            // Port 0 lets the system pick a free loopback port. The probe is stopped so the caller
            // can bind that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public static string InBaseDirectory(string folder, string fileName) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, folder, fileName);
    }
}
