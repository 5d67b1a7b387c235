/*
 * Runs a polling loop that drains received text chunks from a queue, reassembles them into frames
 * that start with '$' and end with '#', and queues the valid packets. Text without a closing '#'
 * stays buffered until a later chunk completes it. Stop sets a volatile flag that ends the loop
 * after the current pass.
 */
using System;
using System.Threading;
using ADLib;

namespace UnitedUI
{
    class ReceiveThread
    {
        /// <summary>
        /// Carries an incomplete frame over from one pass to the next.
        /// </summary>
        private volatile string m_sRData = "";
        private volatile bool m_bStop;

        public ReceiveThread()
        {

        }

        public void Stop()
        {
            m_bStop = true;
        }

        public void DoWork()
        {
            while (!m_bStop)
            {
                try
                {
                    if (Define.RecvDataQue.Count == 0)
                    {
                        // Sleeps 1 ms while the queue is empty so the loop does not spin at full
                        // CPU.
                        Thread.Sleep(1);
                        continue;
                    }
                    m_sRData += Define.RecvDataQue.Dequeue();
                    while (m_sRData.Length > 0)
                    {
                        int i = m_sRData.IndexOf('$');
                        // Drops any text before the first '$' so the buffer begins at a frame
                        // start.
                        if (i > 0)
                        {
                            m_sRData = m_sRData.Substring(i);
                            i = 0;
                        }

                        int j = m_sRData.IndexOf('#');
                        // With no '#' yet, waits for more chunks and keeps the partial frame.
                        if (j == -1)
                        {
                            break; //break while()
                        }
                        String data = m_sRData.Substring(i, j + 1);
                        int lastidx = data.LastIndexOf('$');
                        // If several '$' come before the '#', only the last frame is kept, e.g.
                        // "$AB$CD#" becomes "$CD#".
                        if (lastidx != 0)
                        {
                            data = data.Substring(lastidx);
                        }
                        Packet rp = new Packet(data);
                        if (rp.Kind != PacketBase.Kinds.HwReadRelayStatus)
                        {
                            SystemLog.DBGOUT("[RECV][" + data + "]");
                        }
                        if (rp.IsPacket == true)
                        {
                            // Valid RegMonTouch and RegMonPercent packets are discarded rather
                            // than queued.
                            if (rp.Kind != PacketBase.Kinds.RegMonTouch && rp.Kind != PacketBase.Kinds.RegMonPercent)
                            {
                                Define.RpkQue.Enqueue(rp);
                            }
                        }
                        else
                        {
                            SystemLog.ERROUT("[RECV][ERROR PACKET][" + data + "]");
                        }
                        // Removes the handled frame, including its '#', so the next frame in the
                        // buffer is parsed on the next pass of the inner loop.
                        m_sRData = m_sRData.Substring(j + 1);
                    }
                }
                catch (Exception e)
                {
                    // After an error the outer loop keeps running, and the buffer stays as it was.
                    SystemLog.ERROUT("Error occured in ReceiveThread.cs > DoWork()");
                    SystemLog.ERROUT(e.StackTrace);
                }
            }
        }
    }
}
