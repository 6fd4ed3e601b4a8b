// Replacement for the Unity community TaskManager helper (not the original): a Task runs its
// routine as a coroutine on one hidden persistent MonoBehaviour and can be paused and stopped.
using System.Collections;
using UnityEngine;

public class Task
{
    private readonly IEnumerator _routine;
    private bool _started;

    public bool Running { get; private set; }
    public bool Paused { get; private set; }

    public Task(IEnumerator routine, bool autoStart = true)
    {
        _routine = routine;
        if (autoStart) Start();
    }

    public void Start()
    {
        if (_started) return;
        _started = true;
        Running = true;
        TaskManager.Runner().StartCoroutine(Wrapper());
    }

    public void Stop() { Running = false; }
    public void Pause() { Paused = true; }
    public void Unpause() { Paused = false; }

    /// <summary>While paused the routine does not step.</summary>
    private IEnumerator Wrapper()
    {
        yield return null;
        while (Running)
        {
            if (Paused) yield return null;
            else if (_routine.MoveNext()) yield return _routine.Current;
            else Running = false;
        }
    }
}

/// <summary>The hidden object the tasks run on; made again after the engine is reset.</summary>
public class TaskManager : MonoBehaviour
{
    private static TaskManager _runner;

    internal static TaskManager Runner()
    {
        if (_runner == null)
        {
            var go = new GameObject("TaskManager");
            _runner = go.AddComponent<TaskManager>();
            DontDestroyOnLoad(go);
        }
        return _runner;
    }
}
