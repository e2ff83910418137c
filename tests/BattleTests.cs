// Battle: the hero (J15), the companion (J16), the dungeon floors (J17) and the tutorial (J22), through the scene table,
// the prefab and animator data and the server stand-in. A battle is reached the way the brief allows: a new game
// registers an account (server stand-in: a new account stands at dungeon layer 1), loading fills the DataManager,
// then "BattleScene" is loaded.
using System;
using System.Linq;
using GameServerStub;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class BattleTests
{
    // ---- helpers ----
    static string NewGame()
    {
        var dir = TestGame.Start();
        TestGame.Tap(600, 300);
        Assert.True(TestGame.RunUntil(() => TestGame.Find("NewGameButton") != null, 10), "no FirstPlayBox");
        TestGame.Click("NewGameButton");
        Assert.True(TestGame.RunUntil(() => DataManagerScript.Instance.loadFlg, 30), "loading did not finish");
        return dir;
    }

    static Player EnterFloor(string scene = "BattleScene")
    {
        SceneManager.LoadScene(scene);
        Assert.True(TestGame.RunUntil(() => TestGame.SceneIs(scene) && TestGame.Find("Player") != null, 5));
        Engine.Run(0.2f);
        return TestGame.Find("Player").GetComponent<Player>();
    }

    // A finger on the screen: down at `from`, moved to `to`, held there `seconds`, lifted.
    static void Stick(Vector2 from, Vector2 to, float seconds, Action whileHeld = null)
    {
        int frames = (int)(seconds / Engine.FrameTime);
        Input.AddTouch(from, TouchPhase.Began, 0, 0);
        for (int i = 1; i <= frames; i++) Input.AddTouch(to, TouchPhase.Moved, 0, i);
        Input.AddTouch(to, TouchPhase.Ended, 0, frames + 1);
        Engine.Run(seconds * 0.5f);
        whileHeld?.Invoke();
        Engine.Run(seconds * 0.5f + 0.2f);
    }

    static string[] ScreenTexts()
    {
        return UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.gameObject.activeInHierarchy).Select(t => t.text).ToArray();
    }

    static Character NearestEnemy(GameObject from)
    {
        return GameObject.FindGameObjectsWithTag("EnemyParent").Select(g => g.GetComponent<Character>())
            .Where(c => c != null && c.chrParam.hp > 0)
            .OrderBy(c => Vector3.Distance(c.transform.position, from.transform.position)).FirstOrDefault();
    }

    // ---- J15 the hero ----
    [Fact]
    public void HeroMovesWithTheStickAttacksAndUsesASkill()
    {
        NewGame();
        var hero = EnterFloor();
        Assert.Equal(hero.chrParam.maxHp, hero.chrParam.hp);

        // the left stick pushed up: the stick shows and the hero runs forward
        var z0 = hero.transform.position.z;
        Stick(new Vector2(200, 300), new Vector2(200, 400), 0.5f, () => Assert.NotNull(TestGame.Find("Controller2")));
        Assert.True(hero.transform.position.z > z0 + 2f, "hero did not run: " + hero.transform.position);
        Assert.Null(TestGame.Find("Controller1"));

        // an enemy closes in; taps on the right attack until it is hurt, and its damage number shows
        Character enemy = null;
        Assert.True(TestGame.RunUntil(() => (enemy = NearestEnemy(hero.gameObject)) != null
            && Vector3.Distance(enemy.transform.position, hero.transform.position) < 4f, 20), "no enemy came");
        int hp = enemy.chrParam.hp;
        for (int i = 0; i < 75 && enemy != null && enemy.chrParam.hp == hp; i++) TestGame.Tap(900, 300);
        Assert.True(enemy == null || enemy.chrParam.hp < hp, "the attack did not hurt");
        Assert.Contains(TestGame.Find("MainPanel").GetComponentsInChildren<Text>(), t => t.name == "DmgText(Clone)" && int.TryParse(t.text, out _));

        // a swipe up on the right: skill 1 of the short sword (構え) costs 25% of the SP and shows its name
        int sp = hero.chrParam.sp;
        Stick(new Vector2(900, 200), new Vector2(900, 400), 0.2f);
        Assert.Equal(sp - hero.chrParam.maxSp * 25 / 100, hero.chrParam.sp);
        Assert.Contains("構え", ScreenTexts());
        Assert.Equal(15, hero.chrParam.guardStance);
    }
}
