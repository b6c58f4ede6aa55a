using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Torrimex.Printer.State.Implementation;

namespace Examples
{
    /// <summary>
    /// Torrimex.Printer.State: entries kept in a JSON file, added, updated, read back by a new
    /// instance and removed.
    /// </summary>
    public static class StateExample
    {
        /// <summary>
        /// One print job's progress, as a state entry.
        /// </summary>
        public class PrintJobState
        {
            public string JobName { get; set; }
            public int Printed { get; set; }
        }

        public static async Task RunAsync()
        {
            const string fileName = "example-print-jobs.json";
            var state = new StateMachine<PrintJobState>(fileName, false);
            // Start from an empty file, whatever an earlier run left (loading first creates the
            // settings folder, which SetStateCollection does not).
            Console.WriteLine($"Entries left by an earlier run: {(await state.GetStateCollectionAsync()).Count}");
            await state.SetStateCollection(new List<PrintJobState>());

            await state.AddStateEntryAsync(new PrintJobState { JobName = "Order 1001", Printed = 0 });
            await state.AddStateEntryAsync(new PrintJobState { JobName = "Order 1002", Printed = 0 });
            await state.UpdateStateEntryAsync(j => j.JobName == "Order 1001", j => j.Printed, 25);
            await state.AddOrUpdateStateEntryAsync(j => j.JobName == "Order 1003", new PrintJobState { JobName = "Order 1003", Printed = 4 });
            Console.WriteLine($"Saved to {Path.GetFullPath(Path.Combine(state.FullDirPath, fileName))}");

            var reread = new StateMachine<PrintJobState>(fileName, false);
            Console.WriteLine("Read back by a new instance: " + Show(await reread.GetStateCollectionAsync()));
            Console.WriteLine("Order 1001 printed: " + (await reread.GetState(j => j.JobName == "Order 1001")).Printed);

            await reread.RemoveStateEntryAsync(j => j.JobName == "Order 1002");
            Console.WriteLine("After removing Order 1002: " + Show(await new StateMachine<PrintJobState>(fileName, false).GetStateCollectionAsync()));
        }

        private static string Show(IEnumerable<PrintJobState> jobs) =>
            string.Join(", ", jobs.Select(j => $"{j.JobName}={j.Printed}"));
    }
}
