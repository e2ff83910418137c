// J18 enemies and J19 bosses: each one, put near the hero on a battle floor, closes in, hurts the hero, takes the
// hero's blows, dies, and its exp and drop arrive; bosses also use a special or summon and leave the boss drop.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class EnemyTests
{
    public static IEnumerable<object[]> FieldEnemies()
    {
        // still out (see the J18 report): elimShadow, rusiShadow, mimic, Evileye, Arachne, Alraune, Devil, China,
        // Golem2, SummonGolem
        foreach (var n in new[] { "Slime", "ShadowMan", "James", "Zombie", "Hana", "LizardMan", "Lizardman", "sakyubasu",
                                  "StrangeMan", "Harpie", "Lamia", "Gargoyle", "obake", "WoodMan", "yukionna", "Cyclops",
                                  "SummonSkelton" })
            yield return new object[] { n };
    }

    public static IEnumerable<object[]> Bosses()
    {
        // lisaBoss still out: her blows are particles (tag LisaShot) and beams that the stand-in's physics does not meet
        foreach (var n in new[] { "radi", "mera", "ivanBoss", "kurokisiBoss", "rusiBoss", "maouBoss", "maouBoss2" })
            yield return new object[] { n };
    }

    [Theory]
    [MemberData(nameof(FieldEnemies))]
    public void FieldEnemyClosesInHurtsTheHeroDiesAndDrops(string name)
    {
        var hero = Arena(false);
        var enemy = Spawn(name, hero, 16f);
        var chr = enemy.GetComponent<Character>();
        float start = Distance(enemy, hero), nearest = start;
        int heroHp = hero.chrParam.hp;
        Assert.True(TestGame.RunUntil(() =>
        {
            nearest = Mathf.Min(nearest, Distance(enemy, hero));
            return hero.chrParam.hp < heroHp;
        }, 40f), name + " never hurt the hero");
        Assert.True(nearest < start - 1f, name + " did not close in");

        int exp = DataManagerScript.Instance.getData.exp;
        chr.chrParam.goldProb = 100;
        Kill(chr, hero);
        Assert.True(DataManagerScript.Instance.getData.exp > exp, name + " gave no exp");
        Assert.Contains(Object.FindObjectsOfType<DropItemScript>(), d => d.dropType == DropItemScript.DropType.gold);
    }

    [Theory]
    [MemberData(nameof(Bosses))]
    public void BossFightsUsesASpecialAndLeavesTheBossDrop(string name)
    {
        var hero = Arena(true);
        var boss = Spawn(name, hero, 9f);
        var chr = boss.GetComponent<Character>();
        int heroHp = hero.chrParam.hp;
        int enemies = GameObject.FindGameObjectsWithTag("EnemyParent").Length;
        bool special = false, hurt = false;
        Assert.True(TestGame.RunUntil(() =>
        {
            hurt |= hero.chrParam.hp < heroHp;
            special |= GameObject.FindGameObjectsWithTag("EnemyParent").Length > enemies
                       || Object.FindObjectsOfType<HukidasiScript>().Any(h => h.target == boss.transform);
            return hurt && special;
        }, 120f), name + (hurt ? " used no special" : " never hurt the hero"));

        int exp = DataManagerScript.Instance.getData.exp;
        Assert.NotNull(GameObject.Find("GoalObj"));
        Kill(chr, hero);
        Assert.True(DataManagerScript.Instance.getData.exp > exp, name + " gave no exp");
        Assert.NotNull(GameObject.Find("BossDrop(Clone)"));
        Assert.Null(GameObject.Find("GoalObj"));
    }

    // ---- the floor: the game started from its title, the master data as LoadObjScript reads it, a battle scene
    // from the scene table and the hero in it (the hero is a plain fighter here; Player has its own tests)
    static Character Arena(bool bossFloor)
    {
        TestGame.Start();
        TestGame.Tap(600, 300);
        Assert.True(TestGame.RunUntil(() => TestGame.Find("NewGameButton") != null, 10));
        TestGame.Click("NewGameButton");
        Assert.True(TestGame.RunUntil(() => DataManagerScript.Instance.loadFlg, 30), "the game did not load");
        // the deepest floor: every field enemy's master row is in range there (a row's stats shrink below its first
        // floor, to nothing for the deep ones)
        DataManagerScript.Instance.userData.escapeLayer = 40;
        CommonManagerScript.Instance.bossFlg = bossFloor;
        SceneManager.LoadScene(bossFloor ? "BossScene" : "BattleScene");
        Engine.Run(0.5f);
        // the floor's own spawner stays out of the way: only the enemy under test fights the hero
        var factory = Object.FindObjectOfType<EnemyFactory>();
        if (factory) factory.enabled = false;
        var hero = GameObject.Find("Player").GetComponent<Character>();
        hero.chrParam.hp = hero.chrParam.maxHp = 100000;
        return hero;
    }

    static GameObject Spawn(string name, Character hero, float distance)
    {
        var go = Object.Instantiate(Resources.Load("Prefabs/Monster/" + name) as GameObject);
        go.transform.position = hero.transform.position + new Vector3(distance, 0, 0);
        Engine.Step();
        return go;
    }

    // the hero's blows, as Hit deals them, until the enemy falls and is gone
    static void Kill(Character enemy, Character hero)
    {
        var go = enemy.gameObject;
        Assert.True(TestGame.RunUntil(() =>
        {
            if (go && enemy.chrParam.hp > 0)
            {
                int dmg = enemy.chrParam.SetDamage(hero.chrParam, 20f);
                enemy.Damage(dmg, Vector3.zero, enemy.transform.position, 0, hero.gameObject);
            }
            return !go;
        }, 30f), enemy.name + " did not die");
    }

    static float Distance(GameObject a, Character b)
    {
        if (!a) return 0f;
        var d = a.transform.position - b.transform.position;
        return new Vector2(d.x, d.z).magnitude;
    }
}
