namespace Melvetor.Squid.Base
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Microsoft.Extensions.Hosting;
    using Melvetor.Squid.Contract.Base;
    using Melvetor.Squid.Logging.Contract;

    /// <summary>
    /// Base for creating a console application Hosted Service
    /// </summary>
    public abstract class SquidHostedServiceBase : IHostedService, ISquidHostedServiceBase
    {
        protected ILogService _logger;

		/// <summary>
		/// The foreground thread waits on this until either "q" is entered or Ctrl+C is pressed.
		/// </summary>
		private ManualResetEventSlim _exitWaiter;
		private CancellationTokenSource cts;

		public abstract Task StartAsync(CancellationToken cancellationToken);

		public abstract Task StopAsync(CancellationToken cancellationToken);


		public virtual void ConsoleRun()
        {
            try
            {
				cts = new CancellationTokenSource();

				// The start is waited for, so a failed start is thrown here before the ready line.
				StartAsync(cts.Token).GetAwaiter().GetResult();
                WriteConsole($"{GetType().FullName}::ready (q <enter> to exit)");

                // The waiter is created after StartAsync returns, so nothing may call the exit
                // handlers before this point.
                _exitWaiter = new ManualResetEventSlim();
                Console.CancelKeyPress += Console_CancelKeyPress;
                Task.Factory.StartNew(() => MonitorConsoleInput(), cts.Token);
                // This blocks the calling thread until an exit signal arrives.
                _exitWaiter.Wait();

                cts.Cancel();

				// A fresh token is passed because cts is already cancelled, which would abort the
				// stop straight away.
				StopAsync(CancellationToken.None).GetAwaiter().GetResult();
            }
			catch (Exception)
			{
				throw;
			}
        }
      
		protected virtual void MonitorConsoleInput()
		{
			try
			{
				string input = "";
				// Any line containing "q" counts as an exit request, not only a line that is
				// exactly "q".
				do
				{
					input = Console.ReadLine();
				}
				while (input != null && !input.Contains("q"));

				if (input != null && input.Contains("q"))
				{
					_exitWaiter.Set();
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Cancels the runtime's ending of the process so that ConsoleRun goes on to StopAsync.
		/// </summary>
		protected virtual void Console_CancelKeyPress(object sender, ConsoleCancelEventArgs e)
		{
			try
			{
				e.Cancel = true;
				_exitWaiter.Set();
			}
			catch (Exception)
			{
			}
		}

        protected virtual void WriteConsole(string message)
        {
            Console.WriteLine(message);
            this._logger?.LogMessage(message);
        }
    }
}
