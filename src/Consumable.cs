/// <summary>
/// Purchase product kinds, numbered explicitly from 1 to 5.
/// </summary>
public enum Consumable { kConsumable = 1, kNonConsumable = 2, kAutoRenewableSubscription = 3, kNonRenewableSubscription = 4, kFreeSubscription = 5 } ;
