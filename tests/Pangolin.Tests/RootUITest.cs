using com.torvinex.unityui;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Pangolin.Tests
{
    // The root UI as App makes it: the RootUI prefab loaded untyped and instantiated.
    public class RootUITest : EngineTest
    {
        private readonly RootUI root;

        public RootUITest()
        {
            // Loaded untyped and cast, as App loads it.
            GameObject prefab = Resources.Load("RootUI") as GameObject;
            // GetComponentInChildren also finds the RootUI if it sits below the instance's root.
            root = Object.Instantiate(prefab).GetComponentInChildren<RootUI>();
        }

        [Fact]
        public void ASceneLoadTakesTheScenesDialogsAndHudButKeepsTheOverlay()
        {
            root.AddDialogPrefab(Resources.Load<SABaseDialog>("UITest/Menu"));
            GameObject hud = root.AddPrefabToHud(Resources.Load<GameObject>("UITest/Hud"));
            GameObject overlay = root.AddPrefabToLayer(Resources.Load<GameObject>("UITest/Overlay"), root.OverlayLayer);

            SceneManager.LoadScene("Blank", LoadSceneMode.Single);
            // Two frames for the load to finish and the destroyed objects to go.
            EngineLoop.Run(2);

            // Unity objects compare equal to null once destroyed, so these checks tell survivors
            // from destroyed ones.
            Assert.True(root != null);
            Assert.False(root.Dialogs.HasDialog);
            Assert.Equal(0, root.DialogLayer.childCount);
            Assert.True(hud == null);
            Assert.True(overlay != null);
        }

        [Fact]
        public void ATransitionStaysUpUntilEveryLockOnItIsReleased()
        {
            root.Transitions.RegisterDefaultTransition(Resources.Load<GameObject>("Transitions/WipeTransition_old").GetComponent<SAUITransition>());

            SAUITransitionLock first = root.ShowRandomTransition();
            Assert.True(first.FadingIn);
            // 1.1 seconds to get past the fade-in.
            EngineLoop.RunSeconds(1.1f);
            Assert.True(first.FadedIn);

            // The second lock is taken before the first is released, so the transition must stay
            // up across the handover.
            SAUITransitionLock second = root.ShowRandomTransition();
            first.Release();
            EngineLoop.RunSeconds(0.5f);
            Assert.True(second.FadedIn);

            second.Release();
            // Two frames for the last release to start the fade-out.
            EngineLoop.Run(2);
            Assert.Equal(SAUITranstionState.FADING_OUT, root.Transitions.State);
            EngineLoop.RunSeconds(1.1f);
            Assert.Equal(SAUITranstionState.OUT, root.Transitions.State);
        }
    }
}
