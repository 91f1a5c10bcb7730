using System.Linq;
using UnityEngine;
using Xunit;

namespace TeldaLin.Tests
{
    public class RaceTests
    {
        [Fact]
        public void LocalRaceLoadsTheTrackIntoARace()
        {
            Host.Start();
            Host.Load(SceneMode.LocalTimeRace, Host.Track);

            InstancesHelper helper = Host.Find<InstancesHelper>("InstancesHelper");
            RaceLogic race = helper.race.GetComponent<RaceLogic>();
            Quad quad = helper.quad.GetComponent<Quad>();
            Assert.True(helper.race.activeSelf);
            Assert.False(helper.editor.activeSelf);
            Assert.Equal(new[] { 0, 1, 2 }, race.gates.Select(g => g.GetComponent<TrackGate>().data.gateId));
            Assert.All(race.gates, g => Assert.Same(race, g.GetComponent<TrackGate>().raceLogic));
            Assert.Equal(0, race.currentGateId);
            Assert.Single(race.repairGates);
            TrackStart start = EditorScene.instance.children.Select(c => c.GetComponent<TrackStart>()).First(s => s != null);
            Assert.Equal(start.startPosition.position, quad.transform.position);
            Assert.Equal(QuadConfigLoader.defaultQuadConfigName, quad.config.name);
            Assert.True(quad.betaflight.started);
            Cloth rag = race.gates[0].GetComponentInChildren<Cloth>();
            Assert.Equal(quad.GetComponentInChildren<SphereCollider>(), rag.sphereColliders.Single().first);
        }
    }
}
