/// <summary>
/// Animation states. The order matters: idle to run are movement states that Update may infer,
/// and states above attackMax are busy states.
/// </summary>
public enum ToonState { idle, walk, sprint, run, jump, build, alert, attackMax, attack, attack_melee, attack_ranged, hit, die }
