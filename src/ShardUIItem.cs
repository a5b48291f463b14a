/*
 * Shows a shard-count string and gives the icon a short punch-scale bounce whenever it is set.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ShardUIItem : MonoBehaviour
{
    public Image iconImage;
    public TextMeshProUGUI text;

    public void SetText(string shardAmount)
    {
        text.text = shardAmount;
        iconImage.transform.DOPunchScale(new Vector2(0.1f, 0.1f), 0.4f, 10, 1);
    }
}
