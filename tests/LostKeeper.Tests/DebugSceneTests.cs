using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// the developers' debug scenes through the Player's scene builders
public class DebugSceneTests
{
	// the developer ticks each tester on: the hero of unit 1 at the first spawn node plays the skill on the monster (its hit
	// lands), the trap and potion shows apply their hit and end, the treasure box takes gear 2 (InitGear) and stays
	[Fact]
	public void TheSkillTestScene_SpawnsTheHero_AndPlaysEachTestersPrefabOnTheMonster()
	{
		Game.NewDevice();
		Engine.LoadSceneNow("sc_skilltest");
		Engine.Frame();
		Transform scene = Game.Find<SkillTestScene>().transform;
		BattleMonster monster = Game.Find<BattleMonster>();
		scene.FindChild("SkillTemplate").gameObject.SetActive(true);
		Game.Run(1.5f);
		Assert.Equal(1000000000 - 1, monster.HP);
		// The tester object is gone once its skill has played.
		Assert.Null(Game.Find<SkillTemplate>());

		var shows = new List<object>();
		foreach (string prefab in new[] { "trap_fire", "potion_spring", "treasure_box_gold_remodel" })
		{
			scene.FindChild(prefab).gameObject.SetActive(true);
			// Casting the last operand to object gives the ?? chain a single type. Each Find
			// relies on the previous show having ended; otherwise that show would be found again.
			shows.Add(Game.Find<TrapShow>() ?? Game.Find<PotionShow>() ?? (object)Game.Find<TreasureShow>());
			Game.Run(1.5f);
		}

		TrapShow trap = (TrapShow)shows[0];
		PotionShow potion = (PotionShow)shows[1];
		// A destroyed Unity object compares equal to null while its fields stay readable, so this
		// checks the hit and the end together.
		Assert.True(trap._HitApplyInfo.IsApplyed && trap == null);
		Assert.True(potion._HitApplyInfo.IsApplyed && potion == null);
		Assert.True((TreasureShow)shows[2] != null);
		Assert.Equal(4, Game.Find<StageManager>()._UnitSpawnNodeList[0].GetComponentsInChildren<BattleUnit>().Length);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	// attack and skill 1 hit the hero from the monster's "hit" event; skill 2 (none in the data) is refused; damage plays "hit"
	[Fact]
	public void TheMonsterTestPanel_PlaysTheMonstersAnimations_AndTheHitsFromTheirEvents()
	{
		Game.NewDevice();
		Engine.LoadSceneNow("sc_monstertest");
		Engine.Frame();
		UIMonsterTestPanel panel = Game.Find<UIMonsterTestPanel>();
		panel.OnClickCreateMon();
		Engine.Frame();
		BattleMonster monster = Game.Find<BattleMonster>();
		List<string> seen = new List<string>();
		// Spine's AnimationState events carry the track index, so each entry records which track
		// the event or end came from.
		monster._SkeletonAnimation.state.Event += (s, track, e) => seen.Add("monster " + track + " " + e.Data.Name);
		monster._SkeletonAnimation.state.End += (s, track) => seen.Add("monster end " + track);
		Game.Find<BattleUnit>()._SkeletonAnimation.state.End += (s, track) => seen.Add("hero end " + track);

		panel.OnClickAttack();
		panel.OnClickSkill1();
		Game.Run(1.5f);
		panel.OnClickSkill1();
		Game.Run(1.5f);
		panel.OnClickSkill2();
		Game.Run(1.5f);
		panel.OnClickDamage();
		Game.Run(1f);

		// The attack's hit comes on track 3 and each skill 1 on track 4. Skill 2 adds no hit.
		Assert.Equal(new[] { "monster 3 hit", "monster 4 hit", "monster 4 hit" }, seen.Where(s => s.EndsWith(" hit")).ToArray());
		Assert.Equal(2, seen.Count(s => s == "hero end 1"));
		// The damage animation, on track 2, ends last.
		Assert.Equal("monster end 2", seen.Last());
		Assert.Equal(0, Engine.ExceptionCount);
	}
}
