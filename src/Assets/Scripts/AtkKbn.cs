//攻撃区分(Character.atkKbnに入れる値)
//0:攻撃していない(探索トリガーが攻撃を始められる) 1:攻撃開始 2:攻撃中・攻撃後の待ち
public static class AtkKbn
{
    /// <summary>
    /// The constants below are casts of these values, so renumbering a member changes what they
    /// store.
    /// </summary>
    public enum AtkKbnType
    {
        NoAtk = 0,
        Long = 1,
        MoveAtk = 2
    }

    //通常攻撃を待っている(探索トリガーでSlash1)
    public const int Attack1 = (int)AtkKbnType.NoAtk;
    //攻撃しない(攻撃後の待ち時間)
    public const int None = (int)AtkKbnType.MoveAtk;
}
