using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;

namespace ZALNOLIAProcessMonitor
{
    /// <summary>
    /// Keeps a snapshot of the processes running on the machine: StartMonitor takes the first one, each Update
    /// takes a new one and notes which processes started and stopped since the last.
    /// </summary>
    public class ProcessMonitor
    {
        public ProcessSnapshot CurrentSnapshot { get; private set; } = new ProcessSnapshot(new ProcessEntry[0], new ProcessSnapshot(new ProcessEntry[0], null));

        public void StartMonitor()
        {
            CurrentSnapshot = new ProcessSnapshot(TakeEntries(), null);
        }

        public void Update()
        {
            CurrentSnapshot = new ProcessSnapshot(TakeEntries(), CurrentSnapshot);
        }

        private static ProcessEntry[] TakeEntries()
        {
            var entries = new List<ProcessEntry>();
            foreach (var process in Process.GetProcesses())
            {
                using (process)
                {
                    try
                    {
                        entries.Add(new ProcessEntry(process.Id, process.ProcessName));
                    }
                    catch (InvalidOperationException)
                    {
                        // the process ended while it was being read
                    }
                }
            }

            return entries.ToArray();
        }
    }

    public class ProcessEntry
    {
        public ProcessEntry(int id, string name)
        {
            Id = id;
            Name = name;
        }

        public int Id { get; }

        public string Name { get; }
    }

    /// <summary>
    /// The processes of one poll, with those started and stopped since the poll before it.
    /// </summary>
    public class ProcessSnapshot
    {
        public ProcessSnapshot(ProcessEntry[] processes, ProcessSnapshot previous)
        {
            Taken = DateTime.Now;
            Processes = processes;
            var before = previous?.Processes ?? processes;
            Started = processes.Where(p => before.All(b => b.Id != p.Id)).ToArray();
            Stopped = before.Where(b => processes.All(p => p.Id != b.Id)).ToArray();
        }

        public DateTime Taken { get; }

        public ProcessEntry[] Processes { get; }

        public ProcessEntry[] Started { get; }

        public ProcessEntry[] Stopped { get; }

        public string SerializeToXml()
        {
            Func<string, IEnumerable<ProcessEntry>, XElement> list = (name, entries) =>
                new XElement(name, entries.Select(e => new XElement("process", new XAttribute("id", e.Id), new XAttribute("name", e.Name))));

            return new XElement("running_processes",
                new XAttribute("taken", Taken.ToString("s")),
                list("processes", Processes),
                list("started", Started),
                list("stopped", Stopped)).ToString(SaveOptions.DisableFormatting);
        }
    }
}
