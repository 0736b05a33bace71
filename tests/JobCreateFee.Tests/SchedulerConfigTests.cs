/*
 * Loads quartz_jobs.xml from the test output folder into a fresh scheduler. It checks that the
 * file schedules exactly the job types in SettingsRead, each with at least one trigger and every
 * setting that type reads. The scheduler is never started, so no job runs.
 */
using System.Collections.Specialized;
using Quartz;
using Quartz.Impl;
using Quartz.Impl.Matchers;
using Quartz.Simpl;
using Quartz.Xml;

namespace JobCreateFee.Tests
{
    public class SchedulerConfigTests
    {
        /// <summary>
        /// Lists the JobDataMap keys each job type needs. A job may carry extra keys, but a missing
        /// one fails with the type and key named. A job added to the XML needs an entry here too,
        /// since the set of types must match exactly.
        /// </summary>
        private static readonly Dictionary<Type, string[]> SettingsRead = new Dictionary<Type, string[]>
        {
            [typeof(JobBcEdiReply)] = new[] { "ConnectString", "BcPath" },
            [typeof(JobSiEdiReply)] = new[] { "ConnectString", "SiPath" },
            [typeof(JobVgmEdiReply)] = new[] { "ConnectString", "FtpAddr", "FtpPath", "FtpUserName", "FtpPsw" },
            [typeof(JobD7BcEdiReply)] = new[] { "ConnectString", "BcPath" },
            [typeof(JobBcEdiReplyContrast)] = new[] { "ConnectString", "BcPath" },
            [typeof(JobDjyFee)] = new[] { "ConnectString", "DjyReqFeeUrl", "DjyFeeCompanyCode", "DjyReturnFeeUrl", "RequestTimeout" },
            [typeof(JobD7DjyFee)] = new[] { "ConnectString", "DjyReqFeeUrl", "DjyFeeCompanyCode", "DjyReturnFeeUrl", "RequestTimeout", "ENTEROPERATOR", "KFCUSTCODE", "KFCUSTKEY", "KFUSERID", "KFURL" },
            [typeof(JobD7CreateFee)] = new[] { "ConnectString", "QuerySql", "projectquerySql", "ENTEROPERATOR", "ReqUrl", "CompanyCode", "CompanySecret" },
            [typeof(JobGetMhData)] = new[] { "ConnectString", "MhConnectString", "D6QuerySql" },
            [typeof(JobGetMhD7Data)] = new[] { "ConnectString", "MhConnectString", "D6QuerySql" },
            [typeof(JobGetMscSwbData)] = new[] { "ConnectString", "ConnectStringFile", "QuerySql", "ReqUrl", "RequestTimeout" },
            [typeof(JobSendMscSwbData)] = new[] { "ConnectString", "QuerySql", "ReqUrl", "RequestTimeout" },
            [typeof(JobSellelorBooking)] = new[] { "ConnectString", "ReqUrl", "CustomerName", "TaskEmployee", "RequestTimeout" },
        };

        [Fact]
        public async Task QuartzJobsXml_SchedulesEveryJobWithTheSettingsItReads()
        {
            // A unique instance name keeps this scheduler apart from the ones other tests create.
            IScheduler scheduler = await new StdSchedulerFactory(new NameValueCollection { ["quartz.scheduler.instanceName"] = "config-" + Guid.NewGuid().ToString("N") }).GetScheduler();
            try
            {
                SimpleTypeLoadHelper typeLoadHelper = new SimpleTypeLoadHelper();
                // The type loader is initialized before the XML processor uses it to resolve job
                // class names.
                typeLoadHelper.Initialize();
                await new XMLSchedulingDataProcessor(typeLoadHelper).ProcessFileAndScheduleJobs(Path.Combine(AppContext.BaseDirectory, "quartz_jobs.xml"), scheduler);

                List<IJobDetail> jobs = new List<IJobDetail>();
                foreach (JobKey key in await scheduler.GetJobKeys(GroupMatcher<JobKey>.AnyGroup()))
                {
                    jobs.Add(await scheduler.GetJobDetail(key));
                    // A job with no trigger would never fire.
                    Assert.NotEmpty(await scheduler.GetTriggersOfJob(key));
                }
                // Comparing sorted lists rather than sets also fails when a type is scheduled
                // twice, or when a listed type is missing.
                Assert.Equal(SettingsRead.Keys.OrderBy(t => t.Name), jobs.Select(j => j.JobType).OrderBy(t => t.Name));
                Assert.All(jobs, job => Assert.All(SettingsRead[job.JobType], setting => Assert.True(job.JobDataMap.ContainsKey(setting), job.JobType.Name + " lacks " + setting)));
            }
            finally
            {
                // Shutting down in finally releases the named scheduler even when an assertion
                // fails.
                await scheduler.Shutdown();
            }
        }
    }
}
