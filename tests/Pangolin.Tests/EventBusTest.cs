using System.Collections.Generic;
using com.torvinex.eventbus;
using StandIn;
using UnityEngine;
using Xunit;

namespace Pangolin.Tests
{
    public class EventBusTest : EngineTest
    {
        private struct Scored
        {
            public int Points;
        }

        [Fact]
        public void AListenerHearsEventsOfItsTypeUntilRemoved()
        {
            var bus = new EventBus();
            var heard = new List<int>();
            System.Action<Scored> listener = e => heard.Add(e.Points);

            bus.AddListener(listener);
            bus.Fire(new Scored { Points = 1 });
            bus.Fire("not a score");
            bus.RemoveListener(listener);
            bus.Fire(new Scored { Points = 2 });

            Assert.Equal(new[] { 1 }, heard);
        }

        [Fact]
        public void TheProfileBusPassesEventsOnToTheCurrentProfileBusWhileAttached()
        {
            // PlayerProfileUtil attaches CurrentProfileBus to each profile's bus as a child, and detaches it on a new profile.
            var profileBus = new EventBus();
            var currentProfileBus = new EventBus();
            var heard = new List<int>();
            currentProfileBus.AddListener<Scored>(e => heard.Add(e.Points));

            profileBus.AddChildBusListener(currentProfileBus);
            profileBus.Fire(new Scored { Points = 1 });
            profileBus.RemoveChildBusListener(currentProfileBus);
            profileBus.Fire(new Scored { Points = 2 });

            Assert.Equal(new[] { 1 }, heard);
        }

        [Fact]
        public void AListenerOwnedByADestroyedObjectHearsNoMore()
        {
            var bus = new EventBus();
            var owner = new GameObject("Dialog");
            var heard = new List<int>();
            bus.AddListener<Scored>(e => heard.Add(e.Points), owner);

            bus.Fire(new Scored { Points = 1 });
            Object.Destroy(owner);
            EngineLoop.Step();
            bus.Fire(new Scored { Points = 2 });

            Assert.Equal(new[] { 1 }, heard);
        }

        [Fact]
        public void AOneShotListenerHearsOnlyTheFirstEventEvenWhenItFiresAnother()
        {
            var bus = new EventBus();
            var heard = new List<int>();
            bus.AddOneShotListener<Scored>(e =>
            {
                heard.Add(e.Points);
                bus.Fire(new Scored { Points = e.Points + 1 });
            });

            bus.Fire(new Scored { Points = 1 });
            bus.Fire(new Scored { Points = 5 });

            Assert.Equal(new[] { 1 }, heard);
        }
    }
}
