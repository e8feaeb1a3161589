// Stand-in for the game services sign-in. No game service is reachable here: the player stays
// signed out.
using UnityEngine;

public class GameServicesIntegration {

    public static readonly GameServicesIntegration Instance = new GameServicesIntegration();

    public void Authenticate() {
        Debug.Log("GameServicesIntegration: no game service here, signed out");
    }
}
