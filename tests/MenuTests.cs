using UnityEngine;
using Xunit;

public class MenuTests
{
    [Fact]
    public void StaminaRegainsOverTimeUpToItsCapAndSpendingStartsTheCountAgain()
    {
        Engine.Reset();
        StaminaManager stamina = StaminaManager.Instance;
        stamina.Reset();
        stamina.StaminaMax = 10f;
        stamina.StaminaPerSec = 1f / 3f;
        stamina.Stamina = 4f;

        Engine.Run(90);
        Assert.InRange(stamina.Stamina, 4.99f, 5.01f);

        stamina.Stamina -= 3f;
        Engine.Run(30);
        Assert.InRange(stamina.Stamina, 2.32f, 2.34f);

        Engine.Run(30 * 60);
        Assert.Equal(10f, stamina.Stamina);
    }
}
