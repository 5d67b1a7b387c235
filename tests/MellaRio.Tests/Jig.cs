/*
 * Each call runs a fresh ReceiveThread on its own thread and stops and joins it before returning,
 * so every test begins with empty queues. Tests run one at a time because they share Define's
 * static state.
 */
using System.Threading;
using System.Windows.Forms;
using UnitedUI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MellaRio.Tests
{
    // Feeds received text through ReceiveThread as FormMain's port reader does.
    static class Jig
    {
        public static void Receive(params string[] chunks)
        {
            Define.RecvDataQue.Clear();
            Define.RpkQue.Clear();
            ReceiveThread receiver = new ReceiveThread();
            Thread thread = new Thread(receiver.DoWork);
            thread.Start();
            foreach (string chunk in chunks)
            {
                // The loop waits until the reader has taken each chunk, pumping messages
                // meanwhile, so every chunk arrives as a separate read.
                Define.RecvDataQue.Enqueue(chunk);
                while (Define.RecvDataQue.Count > 0) Application.DoEvents();
            }
            // A short extra pump lets updates posted by the reader reach the forms.
            for (int i = 0; i < 10; i++) { Thread.Sleep(5); Application.DoEvents(); }
            receiver.Stop();
            thread.Join();
        }
    }
}
