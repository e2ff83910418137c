using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Xunit.Abstractions;
public class BattleDbg
{
    readonly ITestOutputHelper o; public BattleDbg(ITestOutputHelper o) { this.o = o; }
    [Fact]
    public void Dbg()
    {
        TestGame.Start(); TestGame.Tap(600, 300);
        TestGame.RunUntil(() => TestGame.Find("NewGameButton") != null, 10);
        TestGame.Click("NewGameButton");
        TestGame.RunUntil(() => DataManagerScript.Instance.loadFlg, 30);
        SceneManager.LoadScene("BattleScene");
        Engine.Run(0.5f);
        var hero = GameObject.Find("Player");
        TestGame.RunUntil(() => GameObject.FindGameObjectsWithTag("EnemyParent").Any(e => Vector3.Distance(e.transform.position, hero.transform.position) < 4f), 20);
        var anim = hero.GetComponent<Animator>();
        for (int i = 0; i < 30; i++)
        {
            Input.Tap(new Vector2(900, 300));
            for (int k = 0; k < 6; k++) { Engine.Step(); var st = anim.GetCurrentAnimatorStateInfo(0); o.WriteLine(Time.frameCount + " " + (st.IsName("Attack1") ? "A1" : st.IsName("Attack2") ? "A2" : st.IsName("Attack3") ? "A3" : st.IsName("Idle") ? "Idle" : st.IsName("Run") ? "Run" : "?") + " " + st.normalizedTime + " col1 " + hero.transform.Find("SwdAtkCollider1(Clone)").GetComponent<Collider>().enabled + " ctrl " + anim.controllerName); }
            o.WriteLine(Time.time + " hero " + hero.transform.position + " hp " + hero.GetComponent<Player>().chrParam.hp + " " + string.Join(" | ", GameObject.FindGameObjectsWithTag("EnemyParent").Select(g => g.name + g.transform.position + " m" + g.GetComponent<Character>().modelObject?.activeSelf + " hp" + g.GetComponent<Character>().chrParam.hp)));
        }
    }
}
