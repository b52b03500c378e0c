/*
 * The spawn id at which the next loaded scene places the player: the ForceSpawnPoint with the same
 * spawnID puts the player there. Doors, cutscenes and the save set it before a scene load; an
 * empty id leaves the choice to the saved spawn point and the doors.
 */
public class LevelSpawn {
	public static string currentSpawnID = "";
}
