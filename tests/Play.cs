using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one global world, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the example's scenes as the example does, with a fresh data folder.
public static class Play {
    static bool started;

    // Each scene starts from the same random seed, so a test plays the same way in any order.
    public static void Scene(string name, params string[] options) {
        if (!started) {
            Host.dataPath = Path.Combine(Path.GetTempPath(), "village-tests-" + System.Guid.NewGuid().ToString("N"));
            Program.Start(options);
            started = true;
        }
        Host.seed = 1;
        Host.LoadScene(name);
    }

    public static T Get<T>(string path) where T : Component {
        return Host.FindPath(path).GetComponent<T>();
    }
}
