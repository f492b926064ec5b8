/*
 * Shows or hides Target depending on how a global-scope profile stat compares with a fixed amount,
 * checked in Awake and whenever CheckTest is called again.
 */
using UnityEngine;
using com.torvinex.pangolin.config;
using com.torvinex.unityui;

public class StatEnabledSymbol : MonoBehaviour, UISymbolic
{
    [UISymbolField]
	public StatType Stat;
    [UISymbolField]
    public EqualityType Equality;
    [UISymbolField]
	public float Amount;
	public GameObject Target;

    public void Awake()
    {
        CheckTest();
    }

    public void CheckTest()
    {
		var value = App.Instance.Profile.Stats.Get(Stat, StatScopeType.Global);

		// Any Equality value not handled below leaves Target hidden. For example,
		// GreaterThanOrEqual with Amount 3 shows it when the stat is exactly 3.
		var enable = false;
        switch(Equality)
        {
            case EqualityType.EqualTo:
				// This is an exact float comparison.
				enable = (value == Amount);
                break;
            case EqualityType.LessThan:
				enable = (value < Amount);
                break;
            case EqualityType.GreaterThan:
				enable = (value > Amount);
                break;
            case EqualityType.LessThanOrEqual:
				enable = (value <= Amount);
                break;
            case EqualityType.GreaterThanOrEqual:
				enable = (value >= Amount);
            break;
            case EqualityType.NotEqual:
				enable = (value != Amount);
            break;
        }

		Target.SetActive(enable);
    }
}
