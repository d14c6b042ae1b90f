using System;
using System.Collections.Generic;
using UnityEngine;

namespace TORVILOR
{
    /// <summary>
    /// Hidden commands for testers: each is a sequence of taps in the screen's corners; the full
    /// sequence turns the command on, the next full sequence turns it off again. A tap elsewhere,
    /// or in the wrong corner, starts the sequence over.
    /// </summary>
    public class RuntimeDebug : MonoBehaviour
    {
        public enum CommandPosEnum
        {
            TopLeft,
            BottomRight,
        }

        private class Command
        {
            public CommandPosEnum[] sequence;
            public Action<bool> callback;
            public int matched;
            public bool isEnabled;
        }

        /// <summary>Share of the screen's width and height that counts as a corner.</summary>
        private const float CornerSize = 0.2f;

        private static RuntimeDebug s_instance;
        private readonly Dictionary<string, Command> mCommands = new Dictionary<string, Command>();

        public static void CreateRuntimeCommand(string name, CommandPosEnum[] sequence, Action<bool> callback)
        {
            if (s_instance == null)
            {
                var go = new GameObject("RuntimeDebug");
                DontDestroyOnLoad(go);
                s_instance = go.AddComponent<RuntimeDebug>();
            }
            s_instance.mCommands[name] = new Command { sequence = sequence, callback = callback };
        }

        private void Update()
        {
            Vector2 position;
            if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began)
                position = Input.GetTouch(0).position;
            else if (Input.GetMouseButtonDown(0))
                position = Input.mousePosition;
            else
                return;
            CommandPosEnum? corner = null;
            bool left = position.x < Screen.width * CornerSize, right = position.x > Screen.width * (1 - CornerSize);
            bool bottom = position.y < Screen.height * CornerSize, top = position.y > Screen.height * (1 - CornerSize);
            if (top && left) corner = CommandPosEnum.TopLeft;
            else if (bottom && right) corner = CommandPosEnum.BottomRight;
            foreach (var command in mCommands.Values)
            {
                if (corner != command.sequence[command.matched])
                    command.matched = corner == command.sequence[0] ? 1 : 0;
                else if (++command.matched == command.sequence.Length)
                {
                    command.matched = 0;
                    command.isEnabled = !command.isEnabled;
                    command.callback(command.isEnabled);
                }
            }
        }
    }
}
