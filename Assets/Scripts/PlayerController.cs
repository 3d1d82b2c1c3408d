using UnityEngine;

/// <summary>
/// The controller on a player's model. Its weapons are registered by Player.LoadWeapon, so it
/// adds nothing to ArmedVehicleController.
/// </summary>
public class PlayerController : ArmedVehicleController
{
}
