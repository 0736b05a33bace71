/*
 * Configures log4net from the application folder, builds a Quartz scheduler, loads its jobs and
 * triggers from quartz_jobs.xml, and starts it. It then blocks until SIGINT or SIGTERM arrives and
 * shuts the scheduler down.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using log4net;
using log4net.Config;
using Quartz;
using Quartz.Impl;
using Quartz.Simpl;
using Quartz.Spi;
using Quartz.Xml;

namespace JobCreateFee
{
    /// <summary>
    /// The scheduler program: logs through log4net.config, schedules the jobs of quartz_jobs.xml
    /// and runs them until Ctrl+C or SIGTERM.
    /// </summary>
    public static class Program
    {
        public static async Task Main(string[] args)
        {
            string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            XmlConfigurator.Configure(LogManager.GetRepository(typeof(Program).Assembly), new FileInfo(Path.Combine(baseDirectory, "log4net.config")));
            IScheduler scheduler = await new StdSchedulerFactory().GetScheduler();
            ITypeLoadHelper typeLoadHelper = new SimpleTypeLoadHelper();
            // The type-load helper is initialized before the XML processor uses it to resolve the
            // job classes named in the file.
            typeLoadHelper.Initialize();
            await new XMLSchedulingDataProcessor(typeLoadHelper).ProcessFileAndScheduleJobs(Path.Combine(baseDirectory, "quartz_jobs.xml"), scheduler);
            await scheduler.Start();

            TaskCompletionSource<bool> stop = new TaskCompletionSource<bool>();
            // Setting Cancel keeps the runtime from terminating the process on the signal, so
            // control returns here and the scheduler can be shut down.
            using (PosixSignalRegistration.Create(PosixSignal.SIGINT, context => { context.Cancel = true; stop.TrySetResult(true); }))
            using (PosixSignalRegistration.Create(PosixSignal.SIGTERM, context => { context.Cancel = true; stop.TrySetResult(true); }))
            {
                await stop.Task;
            }
            // Passing true waits for running jobs to complete before returning.
            await scheduler.Shutdown(true);
        }
    }
}
