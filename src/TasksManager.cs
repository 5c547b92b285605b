using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the board games' queued work. A task's actions run once its counter is finished (or at once
/// when it has none); every pending task is checked each frame, so several can wait at the same
/// time and start in whatever order their counters finish. One TasksManager in the scene drives
/// them; the queue is shared by both board games.
/// </summary>
public class TasksManager : MonoBehaviour
{
    static List<Task> tasks = new List<Task>();

    void Awake()
    {
        // Work left over from the scene before is dropped.
        tasks.Clear();
    }

    // flag marks the cosmetic tasks at the call sites; all tasks are run the same way.
    public static Task CreateTask(bool flag, CounterByReferance waitFor)
    {
        Task task = new Task(waitFor);
        tasks.Add(task);
        return task;
    }

    /// <summary>
    /// The delay (scaled time) starts once the counter is finished.
    /// </summary>
    public static TimedTask CreateTimedTask(bool flag, float seconds, CounterByReferance waitFor)
    {
        TimedTask task = new TimedTask(waitFor, seconds);
        tasks.Add(task);
        return task;
    }

    void Update()
    {
        // An action may release or create other tasks, so the scan repeats until nothing is ready.
        bool ran = true;
        while (ran)
        {
            ran = false;
            foreach (Task task in tasks.ToArray())
            {
                if (task.IsReady())
                {
                    tasks.Remove(task);
                    task.Run();
                    ran = true;
                }
            }
        }
    }
}

public class Task
{
    protected CounterByReferance waitFor;
    List<Action> actions = new List<Action>();

    public Task(CounterByReferance waitFor)
    {
        this.waitFor = waitFor;
    }

    public void AddAction(Action action)
    {
        actions.Add(action);
    }

    public virtual bool IsReady()
    {
        return waitFor == null || waitFor.IsFinish();
    }

    public void Run()
    {
        for (int i = 0; i < actions.Count; i++)
            actions[i]();
    }
}

public class TimedTask : Task
{
    float delay;
    float readyAt = -1;

    public TimedTask(CounterByReferance waitFor, float delay) : base(waitFor)
    {
        this.delay = delay;
    }

    public override bool IsReady()
    {
        if (!base.IsReady())
            return false;
        if (readyAt < 0)
            readyAt = Time.time + delay;
        return Time.time >= readyAt;
    }
}
