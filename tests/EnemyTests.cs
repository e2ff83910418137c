// Enemies and bosses: each one, put near the hero on a battle floor, closes in, hurts the hero, takes the
// hero's blows, dies, and its exp and drop arrive; bosses also use a special or summon and leave the boss drop.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class EnemyTests
{
    /// <summary>
    /// Each name is a prefab under Prefabs/Monster that Spawn loads; every row runs the whole
    /// approach, hit, death and drop sequence.
    /// </summary>
    public static IEnumerable<object[]> FieldEnemies()
    {
        // mimic and China wait for the hero to come (EnemyStrikesWhenTheHeroWalksUp); Alraune's poison deals nothing (its own test);
        // SummonGolem fights only beside Ivan (IvansGolemShields...)
        foreach (var n in new[] { "Slime", "ShadowMan", "James", "Zombie", "Hana", "LizardMan", "Lizardman", "sakyubasu",
                                  "StrangeMan", "Harpie", "Lamia", "Gargoyle", "obake", "WoodMan", "yukionna", "Cyclops",
                                  "SummonSkelton", "elimShadow", "rusiShadow", "Evileye", "Arachne", "Devil", "Golem2", "LeoCmp" })
            yield return new object[] { n };
    }

    // each boss on its floor, as EntranceObjScript calls it
    public static IEnumerable<object[]> Bosses()
    {
        // The layer goes to both escapeLayer and eventLayer in Arena. maouBoss2 shares floor 40
        // with maouBoss, and EnterTheBossRoom picks between them through maouScdFlg.
        foreach (var (n, layer) in new[] { ("radi", 10), ("mera", 15), ("ivanBoss", 20), ("lisaBoss", 25), ("kurokisiBoss", 30),
                                           ("rusiBoss", 35), ("maouBoss", 40), ("maouBoss2", 40) })
            yield return new object[] { n, layer };
    }

    [Theory]
    [MemberData(nameof(FieldEnemies))]
    public void FieldEnemyClosesInHurtsTheHeroDiesAndDrops(string name)
    {
        var hero = Arena(false);
        // Spawned 16 m off along x, so the approach has room to show a drop of more than 1 m in
        // planar distance.
        var enemy = Spawn(name, hero, 16f);
        var chr = enemy.GetComponent<Character>();
        // nearest is tracked on every frame rather than read at the end, because the enemy may
        // back off after it strikes.
        float start = Distance(enemy, hero), nearest = start;
        int heroHp = hero.chrParam.hp;
        Assert.True(TestGame.RunUntil(() =>
        {
            nearest = Mathf.Min(nearest, Distance(enemy, hero));
            // The loop ends on the first HP loss. Arena gives the hero 100000 HP, so he outlives
            // the 40 s window.
            return hero.chrParam.hp < heroHp;
        }, 40f), name + " never hurt the hero");
        // There is a 1 m margin: with a 16 m start, some frame must come under 15 m.
        Assert.True(nearest < start - 1f, name + " did not close in");

        // Read before Kill, so any gain is from this death alone.
        int exp = DataManagerScript.Instance.getData.exp;
        // Gold chance is set to 100 before the kill, so the gold assertion below does not rest on
        // a roll.
        chr.chrParam.goldProb = 100;
        Kill(chr, hero);
        Assert.True(DataManagerScript.Instance.getData.exp > exp, name + " gave no exp");
        Assert.Contains(Object.FindObjectsOfType<DropItemScript>(), d => d.dropType == DropItemScript.DropType.gold);
    }

    [Theory]
    [MemberData(nameof(Bosses))]
    public void BossFightsUsesASpecialAndLeavesTheBossDrop(string name, int layer)
    {
        var hero = Arena(true, layer);
        var boss = EnterTheBossRoom(name, hero);
        var chr = boss.GetComponent<Character>();
        int heroHp = hero.chrParam.hp;
        // A summon adds objects tagged EnemyParent, so a rise above this count counts as a
        // special.
        int enemies = GameObject.FindGameObjectsWithTag("EnemyParent").Length;
        bool special = false, hurt = false;
        Assert.True(TestGame.RunUntil(() =>
        {
            // The |= latches both flags: the hit and the special may come on different frames, and
            // each one stays true once it is seen.
            hurt |= hero.chrParam.hp < heroHp;
            special |= GameObject.FindGameObjectsWithTag("EnemyParent").Length > enemies
                       || Object.FindObjectsOfType<HukidasiScript>().Any(h => h.target == boss.transform);
            return hurt && special;
        }, 180f), name + (hurt ? " used no special" : " never hurt the hero"));

        int exp = DataManagerScript.Instance.getData.exp;
        // GoalObj must stand before the kill and be gone after it; it shuts the exit while the
        // boss lives.
        Assert.NotNull(GameObject.Find("GoalObj"));
        Kill(chr, hero);
        Assert.True(DataManagerScript.Instance.getData.exp > exp, name + " gave no exp");
        Assert.NotNull(GameObject.Find("BossDrop(Clone)"));
        Assert.Null(GameObject.Find("GoalObj"));
    }

    // Floor 1's boss, a slime twice the size, leaps at the hero standing still and comes back down to him before it
    // leaps again, so his blows reach it: no leap starts from the air, above his reach.
    [Fact]
    public void FloorOneBossSlimeComesBackDownWithinReachBetweenItsLeaps()
    {
        var hero = Arena(true, 1);
        // Only the Slime row is left in the enemy master, so floor 1's boss can only be the slime.
        DataManagerScript.Instance.masterData.enemyMaster.RemoveAll(m => m.fileName != "Slime");
        var slime = EnterTheBossRoom("Slime", hero).GetComponent<SlimeScript>();
        var heights = new List<float>();
        // Samples 30 s of game time, one Engine.Step per pass. Time.time advances only through
        // those steps.
        for (float end = Time.time + 30f; Time.time < end; Engine.Step())
            if (slime.atkKbn == 1) heights.Add(slime.transform.position.y - hero.transform.position.y);
        Assert.True(heights.Count >= 4, "the slime leapt " + heights.Count + " times");
        // Every sample must be under 1.5 m; a single sample higher up fails the test.
        Assert.All(heights, h => Assert.True(h < 1.5f, "a leap started " + h + " above the hero"));
    }

    // The boss floor's exit stays shut behind GoalObj while the boss lives. On floor 40 the Demon King's first form
    // falls into event 57 and the boss floor again with the second form; once that one falls, the hero walks out to
    // the result, which goes on to the ending (event 58).
    [Fact]
    public void DemonKingsTwoFormsShutTheExitUntilTheLastFalls()
    {
        var hero = Arena(true, 40);
        Kill(EnterTheBossRoom("maouBoss", hero).GetComponent<Character>(), hero);
        Assert.True(TestGame.RunUntil(() => TestGame.SceneIs("EventScene"), 3), "no event after the first form");
        Assert.Equal(57, CommonManagerScript.Instance.eventNo);
        // The second fight is a new scene load, so the old hero reference is gone; Player is
        // looked up again below.
        Assert.True(TestGame.RunUntil(() => TestGame.SceneIs("BossScene") && GameObject.Find("Player") != null, 30), "no second fight");
        Engine.Run(0.2f);
        hero = GameObject.Find("Player").GetComponent<Character>();
        // The new Player object starts with its own HP, so it is raised again.
        hero.chrParam.hp = hero.chrParam.maxHp = 100000;
        // Same entrance spot as EnterTheBossRoom; stepping there brings the boss in.
        hero.transform.position = new Vector3(-26.4f, 0f, -10f);
        GameObject maou2 = null;
        Assert.True(TestGame.RunUntil(() => (maou2 = GameObject.Find("maouBoss2(Clone)")) != null, 1), "no second form");

        // WalkOut returns false when time runs out. Six seconds of running must not reach the
        // result while the second form lives.
        Assert.False(WalkOut(hero, 6f), "walked out past a living boss");
        Kill(maou2.GetComponent<Character>(), hero);
        Assert.True(WalkOut(hero, 10f), "no way out after the boss fell");
        // One step so the result scene's objects exist before ResultInit is looked up.
        Engine.Step();
        Assert.True(TestGame.RunUntil(() => GameObject.Find("ResultInit").GetComponent<ResultInitScript>().updateCompFlg, 10));
        Engine.Run(4f);
        TestGame.Click("BackButton");
        Assert.True(TestGame.RunUntil(() => TestGame.SceneIs("EventScene"), 5));
        Assert.Equal(58, CommonManagerScript.Instance.eventNo);
    }

    // the hero runs straight at the boss floor's exit (its rigidbody, as the stick drives it) until the result
    static bool WalkOut(Character hero, float seconds)
    {
        // The exit position is read once; it does not move during the run.
        var exit = GameObject.Find("EscapeGate").transform.position;
        return TestGame.RunUntil(() =>
        {
            // On a scene change the hero is destroyed and tests false, so the direction falls back
            // to zero.
            var d = hero ? exit - hero.transform.position : Vector3.zero;
            // y is zeroed so the push is horizontal only.
            d.y = 0;
            // Set on every frame, overriding what physics left, at a fixed 7.5 m/s.
            if (hero) hero.GetComponent<Rigidbody>().velocity = d.normalized * 7.5f;
            return TestGame.SceneIs("ResultScene");
        }, seconds);
    }

    // these keep still or away until the hero comes up to them: the mimic sits as a chest, China keeps 10-12 m off,
    // Lisa 14-16 m (her blow throws particles tagged LisaShot that the hero takes in OnParticleCollision)
    [Theory]
    [InlineData("mimic", false)]
    [InlineData("China", false)]
    [InlineData("lisaBoss", true)]
    public void EnemyStrikesWhenTheHeroWalksUp(string name, bool boss)
    {
        // Lisa fights on her own floor 25; the mimic and China fight on the field at floor 40.
        var hero = Arena(boss, boss ? 25 : 40);
        var enemy = boss ? EnterTheBossRoom(name, hero) : Spawn(name, hero, 12f);
        var chr = enemy.GetComponent<Character>();
        var from = enemy.transform.position;
        // Three seconds to settle. A mimic must then still be dormant (atkKbn -1) and exactly
        // where it spawned.
        Engine.Run(3f);
        // Read after the settle, so only hits taken during the approach count.
        int heroHp = hero.chrParam.hp;
        if (name == "mimic")
        {
            Assert.Equal(-1, chr.atkKbn);
            Assert.Equal(from, enemy.transform.position);
        }
        Assert.True(TestGame.RunUntil(() =>
        {
            var d = enemy.transform.position - hero.transform.position;
            d.y = 0;
            // Steps the hero 0.3 m per frame toward the enemy until he is within 2.5 m; from 12 m
            // that takes about 32 frames.
            if (d.magnitude > 2.5f) hero.transform.position += d.normalized * 0.3f;
            return hero.chrParam.hp < heroHp;
        }, 30f), name + " never hurt the hero");
        if (name == "mimic") Assert.True(chr.atkKbn >= 0, "the mimic did not wake");
        // For Lisa only the hit is checked; the kill and drop are covered by the boss theory.
        if (boss) return;
        chr.chrParam.goldProb = 100;
        Kill(chr, hero);
        Assert.Contains(Object.FindObjectsOfType<DropItemScript>(), d => d.dropType == DropItemScript.DropType.gold);
    }

    // Alraune closes in and breathes a poison cloud at the hero; nothing in src deals that cloud's damage (AlrauneScript
    // gives "Prefabs/Effect/poison" no hit script or parent), so the hero keeps his HP; she dies and drops as the others
    [Fact]
    public void AlrauneBreathesAHarmlessPoisonCloud()
    {
        var hero = Arena(false);
        var alraune = Spawn("Alraune", hero, 12f);
        int heroHp = hero.chrParam.hp;
        Assert.True(TestGame.RunUntil(() => GameObject.Find("poison(Clone)") != null, 20f), "no poison cloud");
        var cloud = GameObject.Find("poison(Clone)");
        // The cloud must be nearer the hero than Alraune herself.
        Assert.True(Distance(cloud, hero) < Distance(alraune, hero), "the cloud is not between her and the hero");
        Engine.Run(1f);
        // After a second in the cloud, the HP is unchanged.
        Assert.Equal(heroHp, hero.chrParam.hp);
        alraune.GetComponent<Character>().chrParam.goldProb = 100;
        Kill(alraune.GetComponent<Character>(), hero);
        Assert.Contains(Object.FindObjectsOfType<DropItemScript>(), d => d.dropType == DropItemScript.DropType.gold);
    }

    // Ivan calls a golem: while it stands he is shielded (defRate 100, the terror aura on); its hand hurts the hero in
    // mid-swing; its fall stuns Ivan
    [Fact]
    public void IvansGolemShieldsHimHurtsTheHeroAndItsFallStunsHim()
    {
        var hero = Arena(true, 20);
        var ivan = EnterTheBossRoom("ivanBoss", hero).GetComponent<IvanScript>();
        GameObject golem = null;
        // Up to 300 s for Ivan to call the golem.
        Assert.True(TestGame.RunUntil(() => (golem = GameObject.Find("SummonGolem(Clone)")) != null, 300f), "no golem");
        // Taken once the golem stands, so only hits from then on count.
        int heroHp = hero.chrParam.hp;
        Assert.True(TestGame.RunUntil(() => hero.chrParam.hp < heroHp, 30f), "the golem never hurt the hero");
        Assert.Equal(100f, ivan.chrParam.defRate);
        Assert.True(ivan.transform.Find("SCFX_Terror").gameObject.activeSelf);

        Kill(golem.GetComponent<Character>(), hero);
        // The Stun tag and defRate 1 must hold on the same frame, within 2 s of the golem's death.
        Assert.True(TestGame.RunUntil(() => ivan.GetAnim().GetCurrentAnimatorStateInfo(0).IsTag("Stun")
                                            && ivan.chrParam.defRate == 1f, 2f), "Ivan not stunned and open");
    }

    // the floor's factory spawns LizardMen while none is in the hero's view: each has its own stats, so a blow to one
    // leaves the other's HP whole
    [Fact]
    public void TwoLizardMenOfOneFloorEachTakeOnlyTheirOwnHits()
    {
        var hero = Arena(false, 8);
        GameObject.Find("EnemyActivator").SetActive(false);
        // Arena turned the factory off; here it is switched back on so that it spawns the
        // LizardMen.
        Object.FindObjectOfType<EnemyFactory>().enabled = true;
        Character[] lizards = null;
        Assert.True(TestGame.RunUntil(() => (lizards = Object.FindObjectsOfType<LizardMan>()).Length >= 2, 60f), "no two LizardMen");
        var hit = lizards[0];
        Assert.True(TestGame.RunUntil(() =>
        {
            // The blow repeats on every frame until one lands, since a single call may leave HP
            // whole.
            hit.Damage(hit.chrParam.SetDamage(hero.chrParam), Vector3.zero, hit.transform.position, 0, hero.gameObject);
            return hit.chrParam.hp < hit.chrParam.maxHp;
        }, 5f), "the blows missed");
        // The other LizardMan must still be at full HP.
        Assert.Equal(lizards[1].chrParam.maxHp, lizards[1].chrParam.hp);
    }

    // ---- the floor: the game started from its title, the master data as LoadObjScript reads it, a battle scene
    // from the scene table and the hero in it (the hero is a plain fighter here; Player has its own tests)
    static Character Arena(bool bossFloor, int layer = 40)
    {
        TestGame.Start();
        // Tap on the title screen to get past it.
        TestGame.Tap(600, 300);
        Assert.True(TestGame.RunUntil(() => TestGame.Find("NewGameButton") != null, 10));
        TestGame.Click("NewGameButton");
        Assert.True(TestGame.RunUntil(() => DataManagerScript.Instance.loadFlg, 30), "the game did not load");
        // field enemies fight on the deepest floor, where every master row is in range (a row's stats shrink below its
        // first floor, to nothing for the deep ones); a boss on its own floor, the story having reached it
        DataManagerScript.Instance.userData.escapeLayer = layer;
        DataManagerScript.Instance.userData.eventLayer = layer;
        CommonManagerScript.Instance.bossFlg = bossFloor;
        SceneManager.LoadScene(bossFloor ? "BossScene" : "BattleScene");
        // Half a second for the scene to build before Player and the factory are looked up.
        Engine.Run(0.5f);
        // the floor's own spawner stays out of the way: only the enemy under test fights the hero
        var factory = Object.FindObjectOfType<EnemyFactory>();
        // Guarded because a scene may have no EnemyFactory.
        if (factory) factory.enabled = false;
        var hero = GameObject.Find("Player").GetComponent<Character>();
        hero.chrParam.hp = hero.chrParam.maxHp = 100000;
        return hero;
    }

    static GameObject Spawn(string name, Character hero, float distance)
    {
        var go = Object.Instantiate(Resources.Load("Prefabs/Monster/" + name) as GameObject);
        // Offset along x only, at the hero's height.
        go.transform.position = hero.transform.position + new Vector3(distance, 0, 0);
        // One frame so the new enemy's startup runs before the test reads it.
        Engine.Step();
        return go;
    }

    // the hero steps out of the boss floor's entrance into the room: the floor's boss appears (the second form of
    // the demon king once the first has fallen)
    static GameObject EnterTheBossRoom(string name, Character hero)
    {
        // Set before the hero steps in, because this flag decides which form appears.
        CommonManagerScript.Instance.maouScdFlg = name == "maouBoss2";
        hero.transform.position = new Vector3(-26.4f, 0f, -10f);
        Engine.Run(0.2f);
        // Instantiated prefabs carry the "(Clone)" suffix.
        var boss = GameObject.Find(name + "(Clone)");
        Assert.True(boss != null, name + " did not appear");
        return boss;
    }

    // the hero's blows, as Hit deals them, until the enemy falls and is gone
    static void Kill(Character enemy, Character hero)
    {
        var go = enemy.gameObject;
        Assert.True(TestGame.RunUntil(() =>
        {
            // No blows once HP hits 0 or the object is destroyed, so the death runs its own
            // course.
            if (go && enemy.chrParam.hp > 0)
            {
                int dmg = enemy.chrParam.SetDamage(hero.chrParam, 20f);
                enemy.Damage(dmg, Vector3.zero, enemy.transform.position, 0, hero.gameObject);
            }
            // Done only once the object is destroyed, not merely when its HP reaches 0.
            return !go;
        }, 30f), enemy.name + " did not die");
    }

    /// <summary>
    /// A destroyed hero gives 0.
    /// </summary>
    static float Distance(GameObject a, Character b) { return b ? Distance(a, b.gameObject) : 0f; }
    static float Distance(GameObject a, GameObject b)
    {
        if (!a) return 0f;
        var d = a.transform.position - b.transform.position;
        // Planar distance over x and z; height is ignored.
        return new Vector2(d.x, d.z).magnitude;
    }
}
