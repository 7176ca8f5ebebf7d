/*
 * Checks the depth-of-field autofocus over several frames. A sphere collider is placed ahead of
 * the camera and the quick-tuning switch is turned on. The focus distance should ease toward the
 * obstacle, fall back to 25 m when the obstacle stops counting, and stay where it was once the
 * switch is off.
 */
using UnityEngine;
using Xunit;

namespace OutwardUE5Overhaul.Tests
{
    public class AutofocusTests : PluginTest
    {
        [Fact]
        public void Autofocus_EasesTowardTheObstacleBeyondTheCharacter_Or25m_AndRestsWithDoFOff()
        {
            GameObject rock = new GameObject("Boulder");
            rock.transform.position = new Vector3(0f, 2f, 10f);
            rock.AddComponent<SphereCollider>().radius = 1f;

            Setting<bool>("2. Quick Tuning", "EnableDynamicAutofocusDoF").Value = true;
            Assert.True(Scene.DepthOfField.enabled.value);
            Assert.Equal(6.5f, Scene.DepthOfField.focusDistance.value);

            // The cast starts 85% of the way to the character (6.08 m); the boulder, grown by the
            // cast radius, is met 9.53 m further: 14.7 m from the camera.
            EngineHost.Step(Frame);
            float firstStep = Scene.DepthOfField.focusDistance.value;
            // Only part of the gap is closed on the first frame: 6.5 + (14.7 − 6.5) × 7.5/64 ≈
            // 7.46 m, not 14.7 m. After two more seconds the focus sits just short of 14.7 m.
            Assert.Equal(6.5f + (14.7f - 6.5f) * 7.5f / 64f, firstStep, 2);
            Frames(2f);
            Assert.InRange(Scene.DepthOfField.focusDistance.value, 14.2f, 14.7f);

            // On layer 5 the boulder is no longer hit, so focus eases out to the 25 m fallback.
            rock.layer = 5;
            Frames(2f);
            Assert.InRange(Scene.DepthOfField.focusDistance.value, 24.5f, 25f);

            rock.layer = 0;
            Setting<bool>("2. Quick Tuning", "EnableDynamicAutofocusDoF").Value = false;
            // With the switch off, depth of field is disabled and the focus distance is held at
            // the value it had reached.
            float resting = Scene.DepthOfField.focusDistance.value;
            Frames(1f);
            Assert.False(Scene.DepthOfField.enabled.value);
            Assert.Equal(resting, Scene.DepthOfField.focusDistance.value);
        }
    }
}
