using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The skill buffs' own rules, by kind, on ep2_level_4 with its timeline held: the enemies are set
	// where a case needs them, and each buff is cast as a full skill casts it.
	public class SkillBuffTests : CombatIITest
	{
		private void Start(System.Action onMap = null)
		{
			StartLevel("ep2_level_4", onMap);
			EnemySpawner.Instance.Pause = true;
			Run("wait 1");
		}

		private static SkillProfile Skill(string name)
		{
			return Resources.Load<SkillProfile>("DesignData/Skills/" + name);
		}

		private static AbstractBuff Cast(string skill, bool instantStart = false)
		{
			var profile = Skill(skill);
			Hero.AddReadyBuff(profile.Buff, new Skill(profile) { RequiredKillCount = int.MaxValue }, instantStart);
			Frames(2);
			return AbstractBuff.AllBuffs.LastOrDefault(b => b.BaseProfile == profile.Buff);
		}

		private static Enemy Spawn(UnitBase.Side side, float distance, string profile = "Ninja")
		{
			var position = Hero.Pos + new Vector3(side == UnitBase.Side.Left ? -distance : distance, 0f, 0f);
			var enemy = EnemySpawner.Instance.SpawnEnemy(Resources.Load<EnemyProfile>("DesignData/Enemies/" + profile), side, false, position);
			Frames(1);
			return enemy;
		}

		private static bool Gone(Object buff)
		{
			return buff == null;
		}

		[Fact]
		public void KillBuffs_EachKillsWhatItsProfileSays()
		{
			Start();

			// Earth quake: armed, it waits for a touch; its wave then fells all within half the scene.
			var left = Spawn(UnitBase.Side.Left, 1.5f);
			var right = Spawn(UnitBase.Side.Right, 3f);
			var quake = (EarthQuakeBuff)Cast("earth_quake");
			Assert.False(quake.IsStarted);
			Run("tap left");
			Assert.True(quake.IsStarted);
			Assert.False(left.IsDead);
			FramesUntil(() => left.IsDead && right.IsDead, 120);
			Assert.True(left.IsDead && right.IsDead);
			FramesUntil(() => Gone(quake), 200);
			Assert.True(Gone(quake));

			// Tornado: pulls all in view to the hero, then fells them.
			left = Spawn(UnitBase.Side.Left, 2.5f);
			var tornado = (TornadoBuff)Cast("tornado");
			Run("tap right", "wait 1.5");
			Assert.True(tornado.IsStarted);
			Assert.False(left.IsDead);
			Assert.True(Mathf.Abs(left.Pos.x - Hero.Pos.x) < 2f);
			FramesUntil(() => left.IsDead, 90);
			Assert.True(left.IsDead);
			FramesUntil(() => Gone(tornado), 120);

			// Wings of the phoenix: all in view burn, then die.
			left = Spawn(UnitBase.Side.Left, 2f);
			right = Spawn(UnitBase.Side.Right, 3f);
			var wings = Cast("wings_of_the_phoenix");
			Run("tap left", "wait 0.3");
			Assert.False(left.IsDead);
			FramesUntil(() => left.IsDead && right.IsDead, 90);
			Assert.True(left.IsDead && right.IsDead);
			FramesUntil(() => Gone(wings), 180);

			// Frost ray: only the touched side freezes and dies.
			left = Spawn(UnitBase.Side.Left, 3f);
			right = Spawn(UnitBase.Side.Right, 3f);
			var frost = Cast("frost_ray");
			Run("tap right");
			FramesUntil(() => right.IsDead, 60);
			Assert.True(right.IsDead);
			Assert.False(left.IsDead);
			FramesUntil(() => Gone(frost), 120);
			Assert.True(Gone(frost));
			TapUntil(() => left.IsDead, 600, o => o is Enemy);
			Run("wait 0.5");

			// Flaming strike: the next strike fells every foe in reach on that side.
			var near = Spawn(UnitBase.Side.Right, 0.8f);
			var next = Spawn(UnitBase.Side.Right, 1.2f, "Blocker");
			var flaming = Cast("flaming_strike");
			Run("tap right");
			FramesUntil(() => near.IsDead, 30);
			Assert.True(near.IsDead && next.IsDead);
			Frames(2);
			Assert.True(Gone(flaming));

			// Corpse throw: the next foe struck flies off as a corpse and fells the one behind it.
			near = Spawn(UnitBase.Side.Right, 1f);
			var behind = Spawn(UnitBase.Side.Right, 3f, "Blocker");
			var corpse = Cast("corpse_throw");
			Run("tap right");
			FramesUntil(() => behind.IsDead, 120);
			Assert.True(near.IsDead && behind.IsDead);
			Assert.True(Gone(corpse));

			// Ripper: a touch throws its blade through all on that side.
			right = Spawn(UnitBase.Side.Right, 2f, "Blocker");
			behind = Spawn(UnitBase.Side.Right, 3.5f, "Blocker");
			var ripper = Cast("ripper");
			Run("tap right");
			FramesUntil(() => right.IsDead && behind.IsDead, 120);
			Assert.True(right.IsDead && behind.IsDead);
			Assert.True(Gone(ripper));

			// Heavenly swords: a katana lies on each side for the hero to take.
			var swords = Cast("heavenly_swords");
			var katanas = Global.AllInteractiveObjects.OfType<Weapon>().ToList();
			Assert.Equal(2, katanas.Count);
			Assert.All(katanas, k => Assert.Equal("Katana", k.Profile.name));
			Assert.Equal(new[] { -1f, 1f }, katanas.Select(k => Mathf.Round(k.Pos.x - Hero.Pos.x)).OrderBy(x => x));

			// Rage blast: each health point lost widens the hero's reach.
			Run("wait 2");
			Assert.True(Gone(swords));
			var rage = Cast("rage_blast");
			float range = Hero.AdditionalHitRange;
			left = Spawn(UnitBase.Side.Left, 1f);
			FramesUntil(() => Hero.Health < Hero.MaxHealth, 300);
			Assert.Equal(range + ((RageBlastBuffProfile)rage.BaseProfile).RangeAddPerLostHealth, Hero.AdditionalHitRange, 3);
		}

		[Fact]
		public void SlowBuffs_WinterChillSlowsAllForItsTime_WeaknessSendsGrayFoes_CrushingStreamStuns_MasteryLengthensWeapons()
		{
			Start();

			// Winter chill: after its stance every foe, and each newcomer, runs at its time factor.
			var first = Spawn(UnitBase.Side.Left, 2.2f);
			var chill = Cast("winter_chill");
			var profile = (WinterChillBuffProfile)chill.BaseProfile;
			Assert.True(AbstractBuff.LockEnemiesAny);
			Run("wait 1.1");
			Assert.False(AbstractBuff.LockEnemiesAny);
			var late = Spawn(UnitBase.Side.Right, 3f);
			Assert.Equal(profile.TimeFactor, first.SkillTimeFactor);
			Assert.Equal(profile.TimeFactor, late.SkillTimeFactor);
			float x = late.Pos.x;
			Run("wait 0.5");
			Assert.Equal(late.Profile.CommonProfile.WalkVelocity * profile.TimeFactor * 0.5f, x - late.Pos.x, 1);
			int multiplier = Multiplier;
			TapUntil(() => first.IsDead, 600, o => o == first);
			Assert.True(Multiplier > multiplier);
			FramesUntil(() => Gone(chill), 300);
			Assert.Equal(1f, late.SkillTimeFactor);
			TapUntil(() => late.IsDead, 600, o => o is Enemy);

			// Weakness: once changed, the timeline sends its gray foe in place of each foe.
			var weakness = Cast("weakness");
			Run("wait 1.6");
			Assert.NotNull(WeaknessBuff.Instance);
			EnemySpawner.Instance.Pause = false;
			FramesUntil(() => Enemies.Any(), 300);
			Assert.Equal("Gray", Enemies.Single().Profile.name);
			EnemySpawner.Instance.Pause = true;
			TapUntil(() => !Enemies.Any(), 600, o => o is Enemy);
			FramesUntil(() => Gone(weakness), 400);
			Assert.Null(WeaknessBuff.Instance);

			// Path of the crushing stream: a strike that moves a foe on stuns it.
			Cast("path_of_crushing_stream");
			var blocker = Spawn(UnitBase.Side.Right, 1f, "Blocker");
			Run("tap right");
			FramesUntil(() => blocker.IsStun, 30);
			Assert.True(blocker.IsStun);
			FramesUntil(() => !blocker.IsStun, 90);
			Assert.False(blocker.IsStun);
			TapUntil(() => blocker.IsDead, 600, o => o is Enemy);

			// Weapon mastery: a melee weapon taken lasts its multiplier times longer.
			Cast("weapon_mastery");
			var katana = Weapon.SpawnWeapon(Resources.Load<WeaponProfile>("DesignData/Weapons/Katana"), Hero.Pos + new Vector3(0.5f, 0f, 0f));
			FramesUntil(() => InReach(UnitBase.Side.Right) == katana && CanTap, 60);
			Run("tap right");
			Assert.Same(katana, Hero.CurrentWeapon);
			Assert.Equal(katana.Profile.UsingTime * 2f, katana.StartUsingTime);
		}

		private void HurtOnce()
		{
			int health = Hero.Health;
			var enemy = Spawn(UnitBase.Side.Left, 1.2f);
			FramesUntil(() => Hero.Health < health, 300);
			enemy.DieInstantly(null, false);
			Run("wait 0.5");
		}

		[Fact]
		public void HealBuffs_EachAddsTheHealthItsProfileSays_ThePhoenixRisesAndBurnsAllInView()
		{
			var booster = ScriptableObject.CreateInstance<ResurrectionBoosterProfile>();
			booster.ResurrectionTypes = new[] { ResurrectionBoosterProfile.ResurrectionType.OneHit };
			Start(() => InGameData.Instance.SelectedBoostersProfiles.Add(booster));
			HurtOnce();
			HurtOnce();
			Assert.Equal(Hero.MaxHealth - 2, Hero.Health);

			// Internal reserves: its health points, up to the maximum.
			int maxHealth = Hero.MaxHealth;
			Cast("internal_reserves");
			Assert.Equal(maxHealth, Hero.Health);

			// Tree of life: one more point of maximum and one of health.
			HurtOnce();
			Cast("tree_of_life");
			Assert.Equal(maxHealth + 1, Hero.MaxHealth);
			Assert.Equal(maxHealth, Hero.Health);

			// Path of humility: a point for each of skin, heels and hero not worn, two more for none.
			Cast("path_of_humility");
			Frames(2);
			Assert.Equal(maxHealth + 1 + 5, Hero.MaxHealth);
			Assert.Equal(maxHealth + 5, Hero.Health);

			// Hellfire: on the touched side foes burn; the third to burn heals a point.
			var burning = new[] { Spawn(UnitBase.Side.Right, 1.2f), Spawn(UnitBase.Side.Right, 1.5f), Spawn(UnitBase.Side.Right, 1.8f) };
			var hellfire = (HellfireBuff)Cast("hellfire");
			Assert.True(AbstractBuff.LockInputAny);
			Run("tap right");
			Assert.True(hellfire.IsStarted);
			FramesUntil(() => Hero.Health > maxHealth + 5, 30);
			Assert.Equal(maxHealth + 6, Hero.Health);
			FramesUntil(() => burning.All(e => e.IsDead), 120);
			Assert.True(burning.All(e => e.IsDead));
			FramesUntil(() => Gone(hellfire), 300);

			// Beyond its sure range foes walking in from the touched side burn on a roll as they near.
			float sureRange = ((HellfireBuffProfile)Skill("hellfire").Buff).MinKillRange;
			var walking = new[] { 2.95f, 3.3f, 3.65f, 4f }.Select(d => Spawn(UnitBase.Side.Right, d)).ToArray();
			hellfire = (HellfireBuff)Cast("hellfire");
			Run("tap right");
			FramesUntil(() => walking.All(e => e.IsDead), 300);
			Assert.Contains(walking, e => Mathf.Abs(e.Pos.x - Hero.Pos.x) > sureRange + 0.01f);
			FramesUntil(() => Gone(hellfire), 300);

			// The phoenix: the booster revives the hero, who rises and burns all in view.
			var foes = new[] { Spawn(UnitBase.Side.Left, 1f), Spawn(UnitBase.Side.Right, 1f) };
			Hero.Hurt(foes[0], Hero.Health, Scoring.HitType.Unarmed);
			Assert.True(Hero.IsDead);
			FramesUntil(() => !Hero.IsDead, 600);
			Assert.Equal(1, Hero.Health);
			FramesUntil(() => AbstractBuff.ExecutedBuffs.Any(), 10);
			Assert.IsType<ResurrectionBuff>(AbstractBuff.ExecutedBuffs.Single());
			Assert.True(AbstractBuff.LockInputAny);
			FramesUntil(() => foes.All(e => e.IsDead), 300);
			Assert.True(foes.All(e => e.IsDead));
			Assert.Equal(1, Hero.Health);
		}

		[Fact]
		public void BlockBuffs_DeflectionTurnsHitsBack_TheZombieIsNotHit_PerfectionTurnsBuffsIntoMultiplier_EmptyHandThrowsWeapons()
		{
			Start();
			int health = Hero.Health;

			// Lesser deflection: its hits come back on the striker, then a hit hurts again.
			var deflection = Cast("lesser_deflection");
			var first = Spawn(UnitBase.Side.Left, 1.2f);
			FramesUntil(() => first.IsDead, 300);
			Assert.True(first.IsDead);
			var second = Spawn(UnitBase.Side.Right, 1.2f);
			FramesUntil(() => second.IsDead, 300);
			Assert.True(second.IsDead);
			Assert.Equal(health, Hero.Health);
			Frames(2);
			Assert.True(Gone(deflection));
			var third = Spawn(UnitBase.Side.Left, 1.2f);
			FramesUntil(() => Hero.Health < health, 300);
			Assert.Equal(health - 1, Hero.Health);
			third.DieInstantly(null, false);
			Run("wait 0.5");
			health = Hero.Health;

			// The zombie: for its time no foe lands a hit.
			var zombie = Resources.Load<ResurrectionProfile>("DesignData/Common/ZombieResurrectionProfile").AfterResurrectionBuff;
			Hero.AddReadyBuff(zombie, ComboController.Instance, true);
			var walker = Spawn(UnitBase.Side.Right, 1.2f);
			Run("wait 2.5");
			Assert.Equal(health, Hero.Health);
			Assert.False(walker.IsDead);
			Run("wait 1");
			Assert.Empty(AbstractBuff.AllBuffs);
			FramesUntil(() => Hero.Health < health, 300);
			Assert.Equal(health - 1, Hero.Health);
			walker.DieInstantly(null, false);

			// Hidden perfection: it turns other active buffs away; the listed ones raise the multiplier.
			Cast("hidden_perfection");
			int multiplier = Multiplier;
			Hero.AddReadyBuff(Resources.Load<BuffProfile>("DesignData/Buffs/LethalBlow"), ComboController.Instance);
			Hero.AddReadyBuff(Skill("tree_of_life").Buff, ComboController.Instance);
			Frames(3);
			Assert.Equal(multiplier + 4, Multiplier);
			Assert.DoesNotContain(AbstractBuff.AllBuffs, b => b is LethalBlowBuff || b is TreeOfLifeBuff);

			// Path of the empty hand: a melee weapon taken turns into one to throw.
			Cast("path_of_empty_hand");
			var katana = Weapon.SpawnWeapon(Resources.Load<WeaponProfile>("DesignData/Weapons/Katana"), Hero.Pos + new Vector3(0.5f, 0f, 0f));
			FramesUntil(() => InReach(UnitBase.Side.Right) == katana && CanTap, 120);
			Run("tap right");
			FramesUntil(() => Hero.CurrentWeapon != katana, 10);
			Assert.Equal("ThrowingKatana", Hero.CurrentWeapon.Profile.name);
		}
	}
}
