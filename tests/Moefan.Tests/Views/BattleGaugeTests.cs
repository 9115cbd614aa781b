using System;
using Selririx.Moefan.Controllers.Battle;
using Selririx.Moefan.Views;
using UnityEngine;
using Xunit;

namespace Moefan.Tests
{
	// The battle screen's barrier gauge (BarrierLifePointController on its MyLifePointBar): what is left of the barrier
	// after the damage effects have played, as the screen reads it to know whether the barrier still stands.
	public class BattleGaugeTests : IDisposable
	{
		public BattleGaugeTests()
		{
			EngineHost.Reset();
		}

		public void Dispose()
		{
			EngineHost.Reset();
		}

		[Fact]
		public void TheBarrierLosesTheDamageAndStopsAtZero()
		{
			var barrier = EngineHost.BuildSceneObject("Barrier", typeof(MyLifePointBar), typeof(BarrierLifePointController)).GetComponent<BarrierLifePointController>();
			EngineHost.Step();
			barrier.Initialize(100, 100);

			// The 0.5 second run outlasts the 0.3 second effect, so the gauge is read after it has
			// settled: 100 - 30 = 70.
			barrier.StartCoroutine(barrier.DoDamage(30, 0.3f));
			EngineHost.Run(0.5f);
			Assert.Equal(70, barrier.RestLifePoint());

			// 500 is far more than the 70 left, and the gauge stops at 0 rather than going
			// negative.
			barrier.StartCoroutine(barrier.DoDamage(500, 0.3f));
			EngineHost.Run(0.5f);
			Assert.Equal(0, barrier.RestLifePoint());
		}
	}
}
