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
                    GameObject _gameObject = GameObject.Find("UICanvas");
                    if (_gameObject == null)
                    {
                        _gameObject = GameObject.Find("Canvas");
                    }
                    Instantiate(Resources.Load<GameObject>("CommandPage"), _gameObject.transform);
                }
            });
        }
    }
}
