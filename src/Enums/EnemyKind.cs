/// <summary>
/// Three values: das 0, Medium 1, Strong 2, in declaration order.
/// </summary>
internal enum EnemyKind
{
	das, Medium, Strong,
}
