/*
 * Checks that in built-game mode ComponentUtility acts at once: AddComponent returns the component
 * now on the object, DelayCall runs its action before returning, and Destroy leaves the object
 * comparing equal to null.
 */
using UnityEngine;
using Xunit;

namespace Nostalgia.Tests.Runtime
{
    public class ComponentUtilityTests
    {
        [Fact]
        public void WithoutEditorProcessorComponentUtilityActsDirectlyAsInABuiltGame()
        {
            StandInHost.PlayBuiltGame();
            StandInHost.ClearScene();
            var go = new GameObject("Host");
            var added = ComponentUtility.AddComponent<MeshFilter>(go);
            Assert.Same(added, go.GetComponent<MeshFilter>());

            var called = false;
            ComponentUtility.DelayCall(() => called = true);
            Assert.True(called);

            ComponentUtility.Destroy(go);
            Assert.True(go == null);
        }
    }
}
