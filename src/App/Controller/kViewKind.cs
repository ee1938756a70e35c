/*
 * Two zero-based view enums; kViewType has three entries where kViewKind has four, lacking
 * Category.
 */
using UnityEngine;

namespace App.Controller
{
	//どのビューを表示するか
	internal enum kViewKind
	{
		Top,
		Message,
		Setting,
		Category
	}
	
	//どのビューを表示するか
	internal enum kViewType
	{
		TopAndCollection,
		Message,
		Setting
	}
}
