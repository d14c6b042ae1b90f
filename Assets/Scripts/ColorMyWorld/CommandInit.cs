/*
 * Before the first scene loads, registers a listener for Command.Init on the singleton's
 * UserMethodDispatcher. The listener creates the CommandPage prefab from Resources under the UI
 * canvas. The FindObjectOfType check stops a second page from being created while one exists. The
 * canvas search tries UICanvas first, then Canvas.
 */
using Game.ColoringMyWorld.CSScripts.Common;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace ColorMyWorld
{
    public class CommandInit : MonoSingleton<CommandInit>
    {
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        static void Init()
        {
            Instance.UserMethodDispatcher.AddListener(Command.Init, (value) =>
            {
                if (FindObjectOfType<CommandPage>() == null)
                {
                    GameObject canvas = GameObject.Find("UICanvas");
                    if (canvas == null)
                    {
                        canvas = GameObject.Find("Canvas");
                    }
                    Instantiate(Resources.Load<GameObject>("CommandPage"), canvas.transform);
                }
            });
        }
    }
}
