using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Text;
using Xunit;

// The tests share static state and the isolated storage, so they run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CallBlockApp.Tests
{
    // Each test starts with an empty isolated storage.
    public abstract class PhoneTest
    {
        protected PhoneTest()
        {
            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
            foreach (string file in store.GetFileNames("*"))
                store.DeleteFile(file);
            foreach (string directory in store.GetDirectoryNames("*"))
                store.DeleteDirectory(directory);
        }

        // Runs the app on the stand-in phone, as the README's start command does, with the actions
        // typed on standard input; gives back what it printed.
        protected static string Run(params string[] actions)
        {
            return Run(new StringReader(string.Join("\n", actions) + "\n"));
        }

        protected static string Run(TextReader actions)
        {
            TextReader input = Console.In;
            TextWriter output = Console.Out;
            StringWriter printed = new StringWriter();
            Console.SetIn(actions);
            Console.SetOut(printed);
            try
            {
                new PhoneHost.Phone().Run();
            }
            finally
            {
                Console.SetIn(input);
                Console.SetOut(output);
            }
            return printed.ToString().Replace("\r", "");
        }

        protected static string[] Lines(string output, string prefix)
        {
            return output.Split('\n').Where(l => l.StartsWith(prefix)).ToArray();
        }

        protected static string Saved(string fileName)
        {
            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
            if (!store.FileExists(fileName))
                return null;
            using (StreamReader reader = new StreamReader(store.OpenFile(fileName, FileMode.Open), Encoding.Unicode))
                return reader.ReadToEnd();
        }
    }
}
