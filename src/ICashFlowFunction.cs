/// <summary>
/// A payment channel that CashFlowManager drives: Init with the channel's settings, BuyPoint with
/// the item to buy.
/// </summary>
public interface ICashFlowFunction
{
	void Init(params object[] parameter);

	void BuyPoint(params object[] parameter);
}
