/*
 * Stand-in for the UnityToolbag remote console server: a TCP server on 127.0.0.1 that sends every
 * client the game's log, one line per message, while it runs. With sendHistory a new client first
 * gets the lines logged since the server started.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;

namespace UnityToolbag.ConsoleServer
{
    public class ConsoleServer
    {
        private static ConsoleServer s_instance;
        public static ConsoleServer Instance { get { return s_instance ?? (s_instance = new ConsoleServer()); } }

        private TcpListener mListener;
        private bool mSendHistory;
        private readonly List<StreamWriter> mClients = new List<StreamWriter>();
        private readonly List<string> mHistory = new List<string>();

        public bool IsRunning { get { return mListener != null; } }
        public int Port { get; private set; }

        public void StartServer(int port, bool sendHistory)
        {
            if (mListener != null) return;
            Port = port;
            mSendHistory = sendHistory;
            mListener = new TcpListener(IPAddress.Loopback, port);
            mListener.Start();
            Application.logMessageReceived += OnLog;
            var listener = mListener;
            new Thread(() => Accept(listener)) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            if (mListener == null) return;
            Application.logMessageReceived -= OnLog;
            mListener.Stop();
            mListener = null;
            lock (mClients)
            {
                foreach (var c in mClients) { try { c.BaseStream.Dispose(); } catch (IOException) { } }
                mClients.Clear();
                mHistory.Clear();
            }
        }

        private void Accept(TcpListener listener)
        {
            while (true)
            {
                TcpClient client;
                try { client = listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                var writer = new StreamWriter(client.GetStream(), new UTF8Encoding(false)) { AutoFlush = true };
                lock (mClients)
                {
                    if (mSendHistory)
                        foreach (var line in mHistory) Send(writer, line);
                    mClients.Add(writer);
                }
            }
        }

        private void OnLog(string condition, string stackTrace, LogType type)
        {
            var line = "[" + type + "] " + condition;
            lock (mClients)
            {
                mHistory.Add(line);
                foreach (var c in mClients.ToArray())
                    if (!Send(c, line)) mClients.Remove(c);
            }
        }

        private static bool Send(StreamWriter writer, string line)
        {
            try { writer.WriteLine(line); return true; }
            catch (Exception) { return false; }
        }
    }
}
