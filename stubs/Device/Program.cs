// Stand-in for an Android phone running Tasty Corner: starts the restaurant's API replacement, then reads device commands from standard input, one a line, and prints the screen after each.
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Android.StandIn;

var bin = new DirectoryInfo(AppContext.BaseDirectory);
var apiDll = Path.Combine(bin.Parent.Parent.Parent.Parent.FullName, "RestaurantApi", "bin", bin.Parent.Name, bin.Name, "RestaurantApi.dll");
using var api = Process.Start(new ProcessStartInfo("dotnet", $"\"{apiDll}\"") { WorkingDirectory = Path.GetDirectoryName(apiDll) });
for (var i = 0; i < 100 && !ApiListening(); i++)
    Thread.Sleep(300);
try
{
    Device.Start(typeof(DalveLix.Droid.MainActivity).Assembly);
    Console.WriteLine(Device.Screen());
    string line;
    while (Device.Activity != null && (line = Console.ReadLine()) != null)
    {
        if (line.Trim().Length == 0)
            continue;
        Console.WriteLine();
        Console.WriteLine(Device.Run(line));
        if (line.Trim() == "quit")
            return;
    }
    Device.Quit();
}
finally
{
    api.Kill(true);
}

static bool ApiListening()
{
    try
    {
        using var client = new TcpClient("localhost", 5080);
        return true;
    }
    catch (SocketException)
    {
        return false;
    }
}
