using UniRx;

namespace AssetBundleBrowser.Core
{
    /// <summary>Run-wide switches that several parts watch.</summary>
    public static class CoreDataModel
    {
        public static readonly ProfileModel Profile = new ProfileModel();
    }

    public class ProfileModel
    {
        /// <summary>Turns the Unity logger and the remote console server on and off.</summary>
        public readonly ReactiveProperty<bool> IsConsoleOpened = new ReactiveProperty<bool>(false);
    }
}
