using System;
using System.Linq;
using System.ServiceProcess;
using System.IO;

namespace ReportingInboxMonitoringServiceSetupHelper
{
    /// <summary>
    /// This utility provides certain key functions to assist in the deployment package. 
    /// The MILANIA File Monitoring Service by default is deployed and expected to run, under the Arbitrator/Gateway service.
    /// However, by default, it runs and obtains it's configuration from the RCCL. 
    /// When moved from the Arbitrator/Gateway to a dedicated Reporting Server / Monitoring Server, some actions are needed:
    /// 1. The service must be stopped on the Arbitrator/Gateway server.
    /// 2. The configuration within the MILANIA File Monitoring Service.exe.config file must be updated, to change the RCCL to monitoring from Reporting. 
    /// 3. The service must be restarted.
    /// This utility can be called prior to the reconfiguration and also after the reconfiguration. 
    /// The installation package will detrmine if the server is a Arbitrator/Gateway / Reporting / Monitoring server and take the corrective actions on one of these occurances.
    /// </summary>
    class Program
    {
        protected static readonly string serviceConfigFile = "Reporting Inbox Monitoring Service.exe.config";
        protected static readonly string serviceName = "iVAT Inbox Monitoring Service";
        
        /// <summary>
        /// This enum determines the parameters used for operation
        /// </summary>
        enum RIMSSHParams
        {
            RIMSSHCheckIfServiceIsRunning = 0,
            RIMSSHServiceReStart = 1,
            RIMSSHServiceConfig = 2,
            RIMSSHServiceNone = 3,
        }

        /// <summary>
        /// Replaced in Main by the controller of the matching installed service; the default
        /// instance names no service and is only used if none was found, in which case no action
        /// runs.
        /// </summary>
        private static ServiceController sc = new ServiceController();

        /// <summary>
        /// Main entry point of the program.
        /// </summary>
        /// <param name="args"></param>
        static void Main(string[] args)
        {
            bool IsServiceFound = false;
            int ExitCode = 0;

            // The name is compared trimmed and upper-cased on both sides, so a difference in case
            // or surrounding spaces still matches the installed service.
            foreach (ServiceController s in ServiceController.GetServices())
            {
                if (s.ServiceName.Trim().ToUpper() == serviceName.Trim().ToUpper())
                {
                    IsServiceFound = true;
                    sc = s;
                    break;
                }
            }

            if (IsServiceFound)
            {
                RIMSSHParams paramFromUser = RIMSSHParams.RIMSSHServiceNone;
                // Exactly one argument is accepted; none or several give exit code 3.
                switch (args.Length)
                {
                    case 1:
                        paramFromUser = ParamNameToParamEnum(args[0].Trim().ToUpper());
                        /// now perform the action
                        if (paramFromUser != RIMSSHParams.RIMSSHServiceNone)
                        {
                            // performAction sets ExitCode through its out parameter; its bool
                            // return value is ignored.
                            performAction(paramFromUser, out ExitCode);
                        }
                        else
                        {
                            System.Console.WriteLine("Invalid parameter used!");
                            ExitCode = 3;
                        }
                        break;
                    default:
                        System.Console.WriteLine("Invalid use of program!");
                        ExitCode = 3;
                        break;
                }
            }
            else
            {
                System.Console.WriteLine("The service " + serviceName + " was not found on this system.");
                ExitCode = 2;
            }

            // Exit codes: 0 success, 1 restart failure, 2 service not installed, 3 wrong argument
            // count or unknown argument, 4 config file could not be read or written.
            Environment.ExitCode = ExitCode;
        }

        /// <summary>
        /// This method maps the parameters that are passed in to an enumerator
        /// </summary>
        /// <param name="paramName"></param>
        /// <returns></returns>
        private static RIMSSHParams ParamNameToParamEnum(string paramName)
        {
            // Matching ignores case and surrounding spaces, so "reconfig" and " ReConfig " both
            // select RECONFIG.
            string sParamName = paramName.Trim().ToUpper();

            if (sParamName == "SERVICEISRUNNING")
            {
                return RIMSSHParams.RIMSSHCheckIfServiceIsRunning;
            }
            else if (sParamName == "SERVICERESTART")
            {
                return RIMSSHParams.RIMSSHServiceReStart;
            }
            else if (sParamName == "RECONFIG")
            {
                return RIMSSHParams.RIMSSHServiceConfig;
            }

            // Any unrecognised name maps to RIMSSHServiceNone, which Main reports as an invalid
            // parameter.
            return RIMSSHParams.RIMSSHServiceNone;
        }

        /// <summary>
        /// This method determines which parameter has been passed in and performs the required function.
        /// </summary>
        /// <param name="param"></param>
        /// <param name="status"></param>
        /// <returns></returns>
        private static bool performAction(RIMSSHParams param, out int status)
        {
            bool RunStatus = false;
            switch (param)
            {
                case RIMSSHParams.RIMSSHCheckIfServiceIsRunning:
                    {
                        RunStatus = CheckIfServiceIsRunning(out status);
                        break;
                    }
                case RIMSSHParams.RIMSSHServiceReStart:
                    {
                        RunStatus = ReStartService(out status);
                        break;
                    }
                case RIMSSHParams.RIMSSHServiceConfig:
                    {
                        RunStatus = ReConfigureService(out status);
                        break;
                    }
                default:
                    {
                        // Unreachable from Main, which filters out RIMSSHServiceNone before
                        // calling here.
                        status = 1;
                        RunStatus = false;
                        break;
                    }
            }

            return RunStatus;
        }

        private static bool ReConfigureService(out int status)
        {
            bool result = false;
            status = 0;

            // The config file is looked up in the current working directory, not the executable's
            // folder, so the caller must start the tool from the service's install directory.
            string configFilePath = Path.Combine(Environment.CurrentDirectory, serviceConfigFile);
            try
            {
                Console.WriteLine("Updating config file");
                string config = File.ReadAllText(configFilePath);
                // Plain text substitution over the whole file, so every occurrence is rewritten,
                // including any outside the setting being moved. Running it twice is harmless
                // because the replacement text no longer contains the search text.
                config = config.Replace("Galmelia.Reporting", "Galmelia.Monitoring");
                File.WriteAllText(configFilePath, config);
                Console.WriteLine("Config file updated");
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception updating config file: " + ex.Message);
                status = 4;
            }

            // result is never set, so this always returns false even on success; only status (0,
            // or 4 on an exception) tells the caller what happened.
            return result;
        }

        private static bool ReStartService(out int status)
        {
            //  Check if the service is currently running. If it was running and not stopped it, then we need to stop it.
            if (sc.Status.Equals(ServiceControllerStatus.Stopped) == false &&
                sc.Status.Equals(ServiceControllerStatus.StopPending) == false)
            {
                Console.WriteLine("Stopping Service");
                sc.Stop();
                Console.WriteLine("Service Stopped");
            }
            else
            {
                Console.WriteLine("Service was already stopped or not running");
            }

            //  now wait for the service to stop and restart it.
            try
            {
                TimeSpan timeout = new TimeSpan(0, 0, 30);
                // Waiting for Stopped also covers the StopPending case skipped above; a service
                // still stopping past 30 seconds lands in the TimeoutException handler with status
                // 1.
                sc.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
                Console.WriteLine("Starting Service");
                sc.Start();
                sc.WaitForStatus(ServiceControllerStatus.Running, timeout);
                // After a successful WaitForStatus the cached status is Running, so the
                // StartPending branch is only reached if the status changes between the two reads.
                if (sc.Status.Equals(ServiceControllerStatus.Running) || sc.Status.Equals(ServiceControllerStatus.StartPending))
                {
                    Console.WriteLine("Service Started");
                    status = 0;
                    return true;
                }
                else
                {
                    Console.WriteLine("Unable to restart the service");
                    status = 1;
                    return false;
                }
            }
            catch (System.ServiceProcess.TimeoutException)
            {
                Console.WriteLine("Time-out re-starting service, this can happen when the RCCL is not found.");
                status = 1;
                return false;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception occured with message: " + ex.Message);
                status = 1;
                return false;
            }
        }

        /// <summary>
        /// Check if the service object is currently running and stop it if it is
        /// </summary>
        /// <returns></returns>
        private static bool CheckIfServiceIsRunning(out int status)
        {
            status = 0;
            Console.WriteLine("Checking if the service " + sc.ServiceName + " is stopped.");
            // StopPending counts as stopped here, so a service that is still shutting down is
            // reported as already stopped.
            if (sc.Status.Equals(ServiceControllerStatus.Stopped) == true ||
                sc.Status.Equals(ServiceControllerStatus.StopPending) == true)
            {
                Console.WriteLine("The service " + sc.ServiceName + " is already stopped.");
                return true; //  we are not running.
            }

            //  We are running, but we should stop the service.
            Console.WriteLine("Stopping service " + sc.ServiceName);
            // Stop only issues the request and does not wait, so the service may still be
            // StopPending when "stopped" is printed and status 0 is returned.
            sc.Stop();
            Console.WriteLine("Service " + sc.ServiceName + " stopped.");
            return true;
        }
    }
}
