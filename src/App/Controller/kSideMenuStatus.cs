/*
 * Side menu states numbered from 1: settled open or closed, or animating toward either.
 */
using UnityEngine;

namespace App.Controller{
	//サイドメニューの状態
	internal enum kSideMenuStatus {
		Opened = 1,
		Closed = 2,
		OpenAni = 3,
		CloseAni = 4
	}
}
