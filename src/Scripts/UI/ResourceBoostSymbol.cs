/*
 * Pooled UI element that shows a single player buff as an amount label, an optional duration label
 * and an icon. The public Set checks three display forms in order: a key recharge bonus, then a
 * tagged buff with a duration, then a tagged buff limited to a number of races. A buff that
 * matches none of them leaves the element unchanged. Each form goes through the private Set, which
 * skips any label or icon that is not assigned.
 */
using com.torvinex.pangolin.config;
using com.torvinex.unityui;
using com.torvinex.utils;
using System;
using UnityEngine;
using UnityEngine.UI;

public class ResourceBoostSymbol : MonoBehaviour, IPoolableGameObject, UISymbolic
{
    [SerializeField]
    protected Text BoostAmountLabel;
    [SerializeField]
    protected Text BoostDurationLabel;
    [SerializeField]
    protected Image ResourceIcon;

    public PooledGameObject PooledObject
    {
        get; private set;
    }

    private void Awake()
    {
        PooledObject = gameObject.AddMissingComponent<PooledGameObject>();
    }

    public void OnPoolAwake()
    {
    }

    public void OnPoolSleep()
    {
    }

    GameObject IPoolableGameObject.gameObject { get { return gameObject; } }

    private void Set(string mainLabelText, string subLabelText, Sprite resourceIconSprite)
    {
        if (BoostAmountLabel)
        {
            BoostAmountLabel.text = mainLabelText;
        }
        if (BoostDurationLabel)
        {
            // An empty or null sub label hides the whole duration object rather than showing blank
            // text.
            BoostDurationLabel.gameObject.SetActive(!string.IsNullOrEmpty(subLabelText));
            BoostDurationLabel.text = subLabelText;
        }
        if (ResourceIcon)
        {
            ResourceIcon.sprite = resourceIconSprite;
        }
    }

    internal void Set(PlayerBuffTemplate playerBuff)
    {
        if (playerBuff.KeyRechargeRateBonusPercent != 0)
        {
            var durationSpan = TimeSpan.FromSeconds(playerBuff.DurationSeconds);
            // The recharge form always uses the SoftCurrency2 sprite; a duration that is not
            // positive passes null, so only the percentage shows.
            Set(NumberUtil.TranBonusPercent(playerBuff.KeyRechargeRateBonusPercent)
                , durationSpan.Ticks > 0 ? Lang.Tran("resource-boost-for-duration", "Duration", DateUtils.CreateShortTimeSpanString(durationSpan), "for [Duration]") : null
                , GameConfigHandler.Instance.GetResourceSprite(ResourceType.SoftCurrency2));
        }
        else if (playerBuff.Tag != null && playerBuff.Tag.icon != null && playerBuff.DurationSeconds > 0)
        {
            var durationSpan = TimeSpan.FromSeconds(playerBuff.DurationSeconds);
            Set(Lang.Tran(playerBuff.Tag.desc)
                , durationSpan.Ticks > 0 ? Lang.Tran("player-buff-for-duration", "Duration", DateUtils.CreateShortTimeSpanString(durationSpan), "[Duration]") : null
                , ResourceCache.Load<Sprite>(playerBuff.Tag.icon));
        }
        else if (playerBuff.Tag != null && playerBuff.Tag.icon != null && playerBuff.RaceAmountLimit > 0)
        {
            // Race-limited buffs show the race count in the x[Number] form, with no sub label.
            Set(Lang.Tran("times-number", "Number", StringUtils.AddCommasToInt(playerBuff.RaceAmountLimit), "x[Number]")
                , null
                , ResourceCache.Load<Sprite>(playerBuff.Tag.icon));
        }
    }
}
