/*
 * Replaces the status menu's buttons with a list of owned items for one equipment slot, chosen by
 * equipType on each button instance. OnClick clears the MenuButton-tagged buttons and switches the
 * Content grid to one wide column. For the chosen slot it joins the owned data in
 * DataManagerScript with its master table, orders the result by sortNo, and creates one filled-in
 * button per entry. Finally the open menu's MenuScript is switched to the Detail state.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

// 状態メニューの部分
public class EquipMenuButtonScript : MonoBehaviour {

    /// <summary>
    /// Equipment slot the button opens, where acc1 and acc2 are the two accessory slots and each
    /// filters out the item worn in the other.
    /// </summary>
    public enum EquipType
    {
        soul,
        weapon,
        acc1,
        acc2
    }

    public EquipType equipType;

    public void OnClick()
    {
        // Every object tagged MenuButton is removed before the new list is built, so the old
        // buttons do not stay beside it.
        GameObject[] gameObj = GameObject.FindGameObjectsWithTag("MenuButton");
        foreach (GameObject obj in gameObj)
        {
            Destroy(obj);
        }

        GameObject content = GameObject.Find("Content");

        // One column of 360 by 120 cells, so each selection button gets its own row.
        content.GetComponent<GridLayoutGroup>().constraintCount = 1;
        content.GetComponent<GridLayoutGroup>().cellSize = new Vector2(360f, 120f);

        switch (this.equipType)
        {
            case EquipType.soul:
                GameObject.Find("SubText").GetComponent<Text>().text = "ソウルを選択してください";

                // Join is an inner join on soulSeq against master seq, so an owned soul with no
                // master row is left out and one matching two master rows appears twice. OrderBy
                // keeps entries with equal sortNo in their data order.
                var joinSoul = DataManagerScript.Instance.soulData.Join(DataManagerScript.Instance.masterData.soulMaster, sd => sd.soulSeq, sm => sm.seq,
                    (sd, sm) => new { sd, sm });
                //ソート
                var soulList = joinSoul.OrderBy(a => a.sd.sortNo)
                    .Select(a=>new {a.sd,a.sm}).ToList();

                int i = 0;
                foreach (var item in soulList)
                {
                    GameObject soulObj = Instantiate(Resources.Load("Prefabs/Menu/Button/EquipSoulButton") as GameObject);
                    soulObj.GetComponent<EquipSoulButtonScript>().soulData = item.sd;
                    soulObj.GetComponent<EquipSoulButtonScript>().soulMaster = item.sm;
                    // The HP display on the button reads the same owned soul row as the equip
                    // script.
                    soulObj.GetComponent<MenuHpScript>().soulData = item.sd;

                    // Sprite path is "Sprite/" followed by the master row's fileName.
                    soulObj.transform.FindChild("Image").gameObject.GetComponent<Image>().sprite
                        = Resources.Load<Sprite>("Sprite/" + item.sm.fileName);
                    soulObj.transform.FindChild("NameText").gameObject.GetComponent<Text>().text
                        = item.sm.name;
                    // Soul parameter text is built from both the master and the owned row, while
                    // weapons and accessories below pass only the owned row.
                    soulObj.transform.FindChild("ParamText").gameObject.GetComponent<Text>().text
                        = CommonManagerScript.Instance.GetSoulParamText(item.sm, item.sd);

                    soulObj.transform.SetParent(content.transform, false);
                    i++;
                }
                break;

            case EquipType.weapon:
                GameObject.Find("SubText").GetComponent<Text>().text = "武器を選択してください";

                var joinWeapon = DataManagerScript.Instance.weaponData.Join(DataManagerScript.Instance.masterData.weaponMaster, wd => wd.weaponSeq, wm => wm.seq,
                    (wd, wm) => new {wd, wm});
                //ソート
                var weaponList = joinWeapon.OrderBy(a => a.wd.sortNo)
                    .Select(a => new { a.wd, a.wm }).ToList();
                int j = 0;
                foreach (var item in weaponList)
                {
                    GameObject weaponObj = Instantiate(Resources.Load("Prefabs/Menu/Button/EquipWeaponButton") as GameObject);
                    weaponObj.GetComponent<EquipWeaponButtonScript>().weaponData = item.wd;
                    weaponObj.GetComponent<EquipWeaponButtonScript>().weaponMaster = item.wm;

                    weaponObj.transform.FindChild("Image").gameObject.GetComponent<Image>().sprite
                        = Resources.Load<Sprite>("Sprite/" + item.wm.fileName);
                    weaponObj.transform.FindChild("NameText").gameObject.GetComponent<Text>().text
                        = item.wm.name;
                    weaponObj.transform.FindChild("ParamText").gameObject.GetComponent<Text>().text
                        = CommonManagerScript.Instance.GetWeaponParamText(item.wd);
                    // Name color follows the owned weapon's rarity through GetRareColor.
                    weaponObj.transform.FindChild("NameText").gameObject.GetComponent<Text>().color
                        = CommonManagerScript.Instance.GetRareColor(item.wd.rare);
                    weaponObj.transform.SetParent(content.transform, false);
                    j++;
                }

                break;
            case EquipType.acc1:
                GameObject.Find("SubText").GetComponent<Text>().text = "装身具を選択してください";

                // The accessory 1 list leaves out the owned accessory whose seq equals the first
                // soul's acc2Seq, so an item worn in slot 2 cannot also be picked for slot 1. For
                // example, with acc2Seq 7 the accessory with seq 7 is not listed. The comparison
                // uses the owned row's seq, not accSeq.
                var joinAcc1 = DataManagerScript.Instance.accData.Join(DataManagerScript.Instance.masterData.accMaster, acc => acc.accSeq, acm => acm.seq,
                    (acc, acm) => new { acc, acm }).Where(a => a.acc.seq != DataManagerScript.Instance.soulData[0].acc2Seq);
                //ソート
                var acc1List = joinAcc1.OrderBy(a => a.acc.sortNo)
                    .Select(a => new {a.acc, a.acm}).ToList();
                int k = 0;
                foreach (var item in acc1List)
                {
                    GameObject accObj = Instantiate(Resources.Load("Prefabs/Menu/Button/EquipAccButton1") as GameObject);
                    accObj.GetComponent<EquipAccButtonScript>().accData = item.acc;

                    accObj.transform.FindChild("Image").gameObject.GetComponent<Image>().sprite
                        = Resources.Load<Sprite>("Sprite/" + item.acm.fileName);
                    // The name shown is the owned accessory's own name, while the sprite comes
                    // from the master row.
                    accObj.transform.FindChild("NameText").gameObject.GetComponent<Text>().text
                        = item.acc.name;
                    accObj.transform.FindChild("ParamText").gameObject.GetComponent<Text>().text
                        = CommonManagerScript.Instance.GetAccParamText(item.acc);
                    accObj.transform.FindChild("NameText").gameObject.GetComponent<Text>().color
                        = CommonManagerScript.Instance.GetRareColor(item.acc.rare);
                    accObj.transform.SetParent(content.transform, false);
                    k++;
                }

                break;
            case EquipType.acc2:
                GameObject.Find("SubText").GetComponent<Text>().text = "装身具を選択してください";

                // Mirror of acc1: slot 2 leaves out the accessory held in the first soul's acc1Seq
                // and uses the EquipAccButton2 prefab.
                var joinAcc2 = DataManagerScript.Instance.accData.Join(DataManagerScript.Instance.masterData.accMaster, acc => acc.accSeq, acm => acm.seq,
                    (acc, acm) => new { acc, acm }).Where(a => a.acc.seq != DataManagerScript.Instance.soulData[0].acc1Seq);
                //ソート
                var acc2List = joinAcc2.OrderBy(a => a.acc.sortNo)
                    .Select(a => new { a.acc, a.acm }).ToList();
                int l = 0;
                foreach (var item in acc2List)
                {
                    GameObject accObj = Instantiate(Resources.Load("Prefabs/Menu/Button/EquipAccButton2") as GameObject);
                    accObj.GetComponent<EquipAccButtonScript>().accData = item.acc;

                    accObj.transform.FindChild("Image").gameObject.GetComponent<Image>().sprite
                        = Resources.Load<Sprite>("Sprite/" + item.acm.fileName);
                    accObj.transform.FindChild("NameText").gameObject.GetComponent<Text>().text
                        = item.acc.name;
                    accObj.transform.FindChild("ParamText").gameObject.GetComponent<Text>().text
                        = CommonManagerScript.Instance.GetAccParamText(item.acc);
                    accObj.transform.FindChild("NameText").gameObject.GetComponent<Text>().color
                        = CommonManagerScript.Instance.GetRareColor(item.acc.rare);
                    accObj.transform.SetParent(content.transform, false);
                    l++;
                }
                break;
        }

        GameObject menu = GameObject.FindGameObjectWithTag("Menu");
        // The menu found by the Menu tag is moved to the Detail state only after the list is
        // built.
        menu.GetComponent<MenuScript>().state = MenuScript.StateType.Detail;
    }
}
