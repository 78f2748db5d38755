/*
 * Tests small shared helpers: Id's value equality, GetOrAddComponent, the AutoSceneSwap level
 * loader, the two look-at components and the dfGUICamera setup. Each engine test starts with
 * EngineLoop.Reset and runs frames so the components' start and update code has executed before
 * the asserts.
 */
using Assets._Common;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class CommonTests
    {
        [Fact]
        public void IdsEqualByValueAndNeverWithoutOne()
        {
            Assert.True(new Id("hero") == new Id("hero"));
            Assert.True(new Id("hero").Equals("hero"));
            Assert.False(new Id("hero") == new Id("skill"));
            // An empty Id equals neither a null Id nor the empty string, and its hash is 0.
            Assert.False(new Id("") == new Id(null));
            Assert.False(new Id("").Equals(""));
            Assert.Equal(0, new Id("").GetHashCode());
        }

        [Fact]
        public void GetOrAddComponentAddsOnlyWhenMissingOrDestroyed()
        {
            EngineLoop.Reset();
            var go = new GameObject("holder");
            Camera first = go.GetOrAddComponent<Camera>();
            Assert.Same(first, go.GetOrAddComponent<Camera>());

            // The frame lets the destroy take effect before asking again; only then is a new
            // Camera added.
            Object.Destroy(first);
            EngineLoop.Frame();
            Camera second = go.GetOrAddComponent<Camera>();
            Assert.NotSame(first, second);
            Assert.True(second != null);
        }

        [Fact]
        public void AutoSceneSwapLoadsTheNamedLevel()
        {
            EngineLoop.Reset();
            string loaded = null;
            EngineLoop.LevelLoaded += level => loaded = level;
            var other = new GameObject("left behind");
            var swap = new GameObject("swap");
            // The component is added while the object is inactive, so sceneName is already set
            // when activation lets the component run.
            swap.SetActive(false);
            swap.AddComponent<AutoSceneSwap>().sceneName = "Menu";
            swap.SetActive(true);
            EngineLoop.Frame();
            EngineLoop.Frame();

            Assert.Equal("Menu", loaded);
            Assert.Equal("Menu", Application.loadedLevelName);
            // Loading the level destroys the objects of the old scene, so other compares equal to
            // null.
            Assert.True(other == null);
        }

        [Fact]
        public void LookAtPositionAndTargetTurnTheirTransform()
        {
            EngineLoop.Reset();
            var position = new GameObject("p").AddComponent<LookAtPosition>();
            position.targetPos = new Vector3(10, 0, 0);
            var target = new GameObject("t").AddComponent<LookAtTarget>();
            target.transform.position = new Vector3(0, 0, 5);
            EngineLoop.Frame();
            // With no lookAtTarget set, the target's forward stays Vector3.forward.
            Assert.Equal(Vector3.forward, target.transform.forward);

            target.lookAtTarget = new GameObject("aim").transform;
            target.lookAtTarget.position = new Vector3(0, 0, -5);
            EngineLoop.Frame();

            // From the origin, (10,0,0) lies to the right; from (0,0,5), the aim at (0,0,-5) lies
            // behind, so forward is back; the tolerance absorbs float rounding.
            Assert.True((position.transform.forward - Vector3.right).magnitude < 1e-4f);
            Assert.True((target.transform.forward - Vector3.back).magnitude < 1e-4f);
        }

        [Fact]
        public void GuiCameraSetsUpItsCamera()
        {
            EngineLoop.Reset();
            var go = new GameObject("gui camera");
            Camera cam = go.AddComponent<Camera>();
            cam.cullingMask = 1 << 8;
            cam.eventMask = (1 << 8) | (1 << 2);
            go.AddComponent<dfGUICamera>();
            EngineLoop.Frame();

            Assert.Equal(TransparencySortMode.Orthographic, cam.transparencySortMode);
            Assert.False(cam.useOcclusionCulling);
            // Culling mask bits are taken out of the event mask: (1<<8)|(1<<2) without 1<<8 leaves
            // 1<<2.
            Assert.Equal(1 << 2, cam.eventMask);
        }
    }
}
