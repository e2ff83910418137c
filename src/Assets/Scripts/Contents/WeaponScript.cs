// 主人公・仲間が手に持つ武器（Prefabs/Weapon/*）。攻撃モーション中に触れた敵へ Hit と同じダメージを与える
public class WeaponScript : Hit
{
}
