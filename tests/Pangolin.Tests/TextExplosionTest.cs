using com.torvinex.pangolin.ui;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Pangolin.Tests
{
    // The "+n" that ResourceSymbol pops over a resource as it grows: its UIAnimSequence plays through DOTween over the
    // frames, and the pop goes when the sequence ends.
    public class TextExplosionTest : EngineTest
    {
        [Fact]
        public void ThePopGrowsThenFadesOutAndIsGoneOnceItsSequenceEnds()
        {
            var pop = new GameObject("TextExplosion");
            pop.SetActive(false);
            var animation = pop.AddComponent<UIAnimSequence>();
            animation.ActivationStyle = UIAnimSequence.ActivationStyles.None;
            animation.Steps.Add(new UIAnimSequenceStep { TargetObject = pop, SequenceType = UIAnimSequenceStep.SequenceTypes.Scale, MotionType = UIAnimSequenceStep.MotionTypes.OutOrTo, Scale = Vector3.one * 1.5f, Duration = 0.3f });
            animation.Steps.Add(new UIAnimSequenceStep { TargetObject = pop, SequenceType = UIAnimSequenceStep.SequenceTypes.Fade, MotionType = UIAnimSequenceStep.MotionTypes.OutOrTo, Alpha = 0f, Duration = 0.3f });
            var explosion = pop.AddComponent<TextExplosion>();
            pop.SetActive(true);
            explosion.Setup(25);
            Text label = pop.GetComponentInChildren<Text>();
            Transform transform = pop.transform;

            Assert.Equal("+25", label.text);
            EngineLoop.RunSeconds(0.15f);
            Assert.InRange(transform.localScale.x, 1.05f, 1.45f);
            EngineLoop.RunSeconds(0.3f);
            Assert.Equal(1.5f, transform.localScale.x, 3);
            Assert.InRange(label.color.a, 0.05f, 0.95f);
            Assert.True(pop != null);

            EngineLoop.RunSeconds(0.2f);
            Assert.True(pop == null);
            // its last frame: the end of the sequence
            Assert.Equal(0f, label.color.a, 3);
        }
    }
}
