using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Xunit.Abstractions;
public class EnemyScratch
{
    readonly ITestOutputHelper o;
    public EnemyScratch(ITestOutputHelper o) { this.o = o; }
    public static IEnumerable<object[]> Names()
    {
        foreach (var n in (System.Environment.GetEnvironmentVariable("ENEMIES") ?? "elimShadow").Split(','))
            yield return new object[] { n };
    }
    [Theory]
    [MemberData(nameof(Names))]
    public void Trace(string name)
    {
        bool boss = System.Environment.GetEnvironmentVariable("BOSS") != null;
        TestGame.Start();
        TestGame.Tap(600, 300);
        Assert.True(TestGame.RunUntil(() => TestGame.Find("NewGameButton") != null, 10));
        TestGame.Click("NewGameButton");
        Assert.True(TestGame.RunUntil(() => DataManagerScript.Instance.loadFlg, 30));
        DataManagerScript.Instance.userData.escapeLayer = 40;
        CommonManagerScript.Instance.bossFlg = boss;
        SceneManager.LoadScene(boss ? "BossScene" : "BattleScene");
        Engine.Run(0.5f);
        if (System.Environment.GetEnvironmentVariable("NOFACT") != null) Object.FindObjectOfType<EnemyFactory>().enabled = false;
        var hero = GameObject.Find("Player").GetComponent<Character>();
        hero.chrParam.hp = hero.chrParam.maxHp = 100000;
        var go = Object.Instantiate(Resources.Load("Prefabs/Monster/" + name) as GameObject);
        float dist = float.Parse(System.Environment.GetEnvironmentVariable("DIST") ?? "16");
        go.transform.position = hero.transform.position + new Vector3(dist, 0, 0);
        var anim = go.GetComponent<Animator>();
        int hp = hero.chrParam.hp;
        string last = "";
        float secs = float.Parse(System.Environment.GetEnvironmentVariable("SECS") ?? "20");
        for (int i = 0; i < secs * 30; i++)
        {
            Engine.Step();
            string st = go ? anim.GetCurrentAnimatorStateInfo(0).IsName("Idle") ? "Idle" : Cur(anim) : "gone";
            string line = st + (go ? " pos " + go.transform.position.ToString() : "");
            if (hero.chrParam.hp != hp || st != last || i % 30 == 0)
                o.WriteLine($"t={i / 30f:F2} hp={hero.chrParam.hp} hero={hero.transform.position} {line} objs={string.Join(",", Object.FindObjectsOfType<Transform>().Select(t=>t.gameObject).Where(g => g.transform.parent == null && g.name.Contains("Clone")).Select(g => g.name + (g.activeSelf ? "" : "-")).Distinct())}");
            last = st; hp = hero.chrParam.hp;
        }
    }
    static string Cur(Animator a)
    {
        foreach (var s in new[] { "Walk", "Run", "Attack1", "Attack2", "Attack3", "Dmg", "SP1-1", "SP1-2", "SP2", "SP2-1", "SP3", "SP4", "Stun", "AttackL1", "AttackR1" })
            if (a.GetCurrentAnimatorStateInfo(0).IsName(s)) return s;
        return "?";
    }
}
