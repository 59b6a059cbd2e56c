// A slot that is charged by holding a touch on it, as a target of the selected skill.
public interface IChargeHandler
{
    void OnChargeStarted();
    void OnChargeUpdated(float k);
    void OnChargeEnded();
    void OnChargeCanceled();
}
