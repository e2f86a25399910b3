using System;
using System.IO;
using BuildingEnergyHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BuildingEnergy.Tests
{
    internal static class TestSupport
    {
        public static string Model(string name)
        {
            return Path.Combine(Path.GetDirectoryName(typeof(TestSupport).Assembly.Location), name);
        }

        /// <summary>Runs the action and returns what it printed.</summary>
        public static string Printed(Action action)
        {
            var old = Console.Out;
            var writer = new StringWriter();
            Console.SetOut(writer);
            try { action(); }
            finally { Console.SetOut(old); }
            return writer.ToString();
        }

        public static Host SampleHost()
        {
            return new Host(Model("SampleModel.xml"));
        }
    }
}
