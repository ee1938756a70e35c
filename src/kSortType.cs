/*
 * Sort choices, implicitly internal, numbered 0 to 6 in declared order.
 */
using UnityEngine;

enum kSortType
{
	New,
	Recommend,
	History,
	AtoZ,
	Category,
	Maker,
	favorite
}
