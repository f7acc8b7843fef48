using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
	public class Scratch : CombatTest
	{
		private readonly ITestOutputHelper _out;
		public Scratch(ITestOutputHelper o) { _out = o; }

		[Fact]
		public void Play()
		{
			var level = Environment.GetEnvironmentVariable("LEVEL") ?? "ep2_level_1";
			StartLevel(level);
			string last = "";
			for (int f = 0; f < 4000 && !(Global.IsLevelComplete || Global.IsGameOver); f++)
			{
				var side = new[] { UnitBase.Side.Left, UnitBase.Side.Right }.FirstOrDefault(sd => InReach(sd) != null);
				if (InReach(side) != null && !Hero.IsMissed && Hero.CurrentState != Unit.UnitState.Attack) Run(Tap(side)); else Frames(1);
				var s = "buffs=" + string.Join(",", AbstractBuff.AllBuffs.Select(b => b.GetType().Name)) + " x" + Multiplier + " " + (BossGUI.Instance == null ? "" : "boss=" + BossGUI.Instance.BossHitHintTransforms.Count() + " ") + Hero.CurrentState + "/" + Hero.CurAnimationState + (Hero.IsMissed ? " MISS" : "") + string.Format(" hp={0} w={1}/{2} ut={3:0.0} objs=[{4}] warps={5}", Hero.Health,
					Hero.CurrentWeapon == null ? "-" : Hero.CurrentWeapon.Profile.name, Hero.BackWeapon == null ? "-" : Hero.BackWeapon.Profile.name,
					Hero.CurrentWeapon == null ? 0 : Mathf.Round(Hero.CurrentWeapon.UsingTime),
					string.Join(",", Global.AllInteractiveObjects.Where(o => !o.IsDead).Select(o => o.GetType().Name + (o.Pos.x < Hero.Pos.x ? "L" : "R") + ((o as Enemy) != null && ((Enemy)o).IsSubboss ? (o.Pos.x - Hero.Pos.x).ToString("0.00") + ((Enemy)o).CurrentState : ""))),
					TimeWarpContoller.Instance.CurrentTimeWarps.Count);
				if (s != last) { _out.WriteLine(Time.time.ToString("0.00") + " " + s); last = s; }
			}
			_out.WriteLine("complete=" + Global.IsLevelComplete + " over=" + Global.IsGameOver + " score=" + Score);
			_out.WriteLine(Output.ToString());
		}

		[Fact]
		public void Boss()
		{
			StartLevel("ep2_level_2");
			for (int i = 0; i < 3000 && !(Enemies.Any(e => e.IsSubboss) && InReach(UnitBase.Side.Right) is Enemy && ((Enemy)InReach(UnitBase.Side.Right)).IsSubboss); i++)
			{
				var sd = new[] { UnitBase.Side.Left, UnitBase.Side.Right }.FirstOrDefault(x => InReach(x) != null);
				if (InReach(sd) != null && !Hero.IsMissed && Hero.CurrentState != Unit.UnitState.Attack) Run(Tap(sd)); else Frames(1);
			}
			var boss = Enemies.Single(e => e.IsSubboss);
			Run("tap right");
			for (int i = 0; i < 900 && Global.CurrentBoss != null; i++)
			{
				var side = BossGUI.Instance.BossHitHintTransforms.First().localPosition.x < 0f ? UnitBase.Side.Left : UnitBase.Side.Right;
				bool tap = !Hero.IsMissed && Hero.CurrentState != Unit.UnitState.Attack && boss.CurrentState != Unit.UnitState.Flip && Hero.GetOrientationTo(boss) == side;
				_out.WriteLine(string.Format("{0:0.00} hints={1} boss={2:0.00} {3} hero={4} {5} hp={6} tap={7}", Time.time, string.Join("", BossGUI.Instance.BossHitHintTransforms.Select(h => h.localPosition.x < 0 ? "L" : "R")), boss.Pos.x - Hero.Pos.x, boss.CurrentState, Hero.CurrentState, Hero.IsMissed, Hero.Health, tap));
				if (tap) Run(Tap(side)); else Frames(1);
			}
			_out.WriteLine("dead=" + boss.IsDead + " " + boss.CurrentState);
		}

		[Fact]
		public void Combo()
		{
			StartLevel("ep2_level_3");
			foreach (var side in new[] { UnitBase.Side.Left, UnitBase.Side.Right, UnitBase.Side.Left })
			{
				FramesUntil(() => InReach(side) is Enemy && !Hero.IsMissed && Hero.CurrentState != Unit.UnitState.Attack, 600);
				_out.WriteLine(Time.time + " tap " + side + " reach=" + (InReach(side).Pos.x - Hero.Pos.x) + " state=" + Hero.CurrentState);
				Run(Tap(side));
				_out.WriteLine(Time.time + " after: opp=" + (Hero.Opponent == null ? "-" : (Hero.Opponent.Pos.x - Hero.Pos.x).ToString()) + " missed=" + Hero.IsMissed + " orient=" + Hero.Orientation);
			}
			Frames(20);
			_out.WriteLine("buffs=" + AbstractBuff.AllBuffs.Count);
		}
	}
}
