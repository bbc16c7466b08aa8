using System;
using System.Threading;
using CYRITO;

namespace CYRITO.Example
{
    /// <summary>
    /// A console gateway: hosts the IPC server, hands each typed line to the DND app as
    /// MsgFromGateway and prints Str whenever the DND app changes it.
    /// </summary>
    static class Program
    {
        static void Main()
        {
            RemoteObject.CreateServer();
            RemoteObject gateway = new RemoteObject();
            new Thread(() =>
            {
                string last = gateway.Str;
                while (true)
                {
                    if (gateway.Str != last)
                    {
                        last = gateway.Str;
                        Console.WriteLine("Str: " + last);
                    }
                    Thread.Sleep(200);
                }
            }) { IsBackground = true }.Start();

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                gateway.MsgFromGateway = line.Trim();
                Console.WriteLine("MsgFromGateway: " + gateway.MsgFromGateway);
            }
        }
    }
}
