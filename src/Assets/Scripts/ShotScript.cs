// 敵のアーケイン弾・竜巻。中身はプレイヤー側の ShotScript2 と同じ弾なので、そのまま使う
// （targetTag, parentObject, parentObject2, x, y, z, dir, fireTime, rate, knockbackValue）
public class ShotScript : ShotScript2
{
}
