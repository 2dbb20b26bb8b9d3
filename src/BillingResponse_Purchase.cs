/// <summary>
/// Holds purchase response fields as strings. Each starts as string.Empty rather than null, so a
/// field that is never set reads as empty.
/// </summary>
public class BillingResponse_Purchase {
  public string message = string.Empty;
  public string orderId = string.Empty;
  public string packageName = string.Empty;
  public string productId = string.Empty;
  public string purchaseTime = string.Empty;
  public string purchaseState = string.Empty;
  public string developerPayload = string.Empty;
  public string purchaseToken = string.Empty;
  public string originalJson = string.Empty;
}
