/// <summary>
/// Three item kinds, zero-based: Cherry 0, MiracleFruit 1, StarFruit 2.
/// </summary>
public enum kItemKind{
	Cherry,
	MiracleFruit,
	StarFruit
}
