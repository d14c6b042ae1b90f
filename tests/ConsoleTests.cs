using System.IO;
using System.Net.Sockets;
using AssetBundleBrowser.Core;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ConsoleTests : GameTest
    {
        [Fact]
        public void TheConsoleFlagTurnsTheLoggerAndTheRemoteConsoleOnAndOff()
        {
            new GameObject("GameLaunch").AddComponent<UnityGameLaunch>();
            EngineLoop.Run(5);
            Assert.False(Debug.unityLogger.logEnabled);
            Assert.Throws<SocketException>(() => new TcpClient("127.0.0.1", 55055));

            // The finally block turns the flag off even when an assertion fails, and the last two
            // checks need the flag off.
            CoreDataModel.Profile.IsConsoleOpened.Value = true;
            try
            {
                using (var client = new TcpClient("127.0.0.1", 55055))
                {
                    var reader = new StreamReader(client.GetStream());
                    // The two frames let the game handle the new connection before the line is
                    // logged.
                    EngineLoop.Run(2);
                    Debug.Log("colouring started");
                    Assert.Contains("colouring started", reader.ReadLine());
                }
            }
            finally
            {
                CoreDataModel.Profile.IsConsoleOpened.Value = false;
            }
            Assert.False(Debug.unityLogger.logEnabled);
            Assert.Throws<SocketException>(() => new TcpClient("127.0.0.1", 55055));
        }
    }
}
