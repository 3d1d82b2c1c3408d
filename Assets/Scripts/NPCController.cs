using UnityEngine;

/// <summary>
/// The controller on an NPC's model. Cut scenes move it through CharInfo.VehicleController.
/// </summary>
public class NPCController : VehicleController
{
}
