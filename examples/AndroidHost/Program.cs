using System;
using System.Threading;
using Android.OS;
using Android.Runtime;

// Android's part of the start: the main looper, the launcher activity, then the loop until
// standard input closes or the process is interrupted.
Looper.PrepareMainLooper();
StandIn.Launch(typeof(Gardezo.UnifyAndroid.MainActivity).Assembly);

void Quit() => Looper.MainLooper.Quit();
Console.CancelKeyPress += (s, e) =>
{
    e.Cancel = true;
    Quit();
};
new Thread(() =>
{
    while (Console.In.ReadLine() != null)
    {
    }
    // Quits only once the launch has run to its end (the service bound, MainActivity up).
    StandIn.Idle();
    Quit();
}) { IsBackground = true }.Start();

Looper.Loop();
