/*
 * Runs its setup only once per process: the first Awake installs the Android API binding, forwards
 * Unity's scene-changed, scene-loaded and scene-unloaded events to UnityDependency, and points
 * UnityDependency's scene-count, scene-query and JSON delegates at SceneManager and JsonUtility.
 * Every Unity Scene handed across is converted by Wrap into a SceneCompat.
 */
using TapjoyUnity.Internal.UnityCompat;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TapjoyUnity.Internal
{
    public sealed class TapjoyUnityInit : MonoBehaviour
    {
        private static bool initialized;

        private void Awake()
        {
            // The static flag stops later instances from adding a second set of scene handlers,
            // which would deliver each event twice.
            if (initialized)
            {
                return;
            }

            initialized = true;
            ApiBindingAndroid.Install();
            SceneManager.activeSceneChanged += (oldScene, newScene) => UnityDependency.OnActiveSceneChanged(Wrap(oldScene), Wrap(newScene));
            SceneManager.sceneLoaded += (scene, mode) => UnityDependency.OnSceneLoaded(Wrap(scene), (int)mode);
            SceneManager.sceneUnloaded += scene => UnityDependency.OnSceneUnloaded(Wrap(scene));

            UnityDependency.sceneCount = () => SceneManager.sceneCount;
            UnityDependency.GetActiveScene = () => Wrap(SceneManager.GetActiveScene());
            UnityDependency.GetSceneAt = index => Wrap(SceneManager.GetSceneAt(index));
            UnityDependency.ToJson = JsonUtility.ToJson;
        }

        private static SceneCompat Wrap(Scene scene)
        {
            // Passes the Scene together with its validity, build index, name and path as read at
            // this call.
            return new SceneCompat(scene, scene.IsValid(), scene.buildIndex, scene.name, scene.path);
        }
    }
}
