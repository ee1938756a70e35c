/*
 * Builds the title list. viewWillAppear fetches the PC soft list, then the recommend list, then
 * play history, each from the previous callback. UpdateView then hands all three, with orderType
 * and selectedGenre, to GameTitleListView. The On handlers change the order and redraw from the
 * stored lists without a new request. OnSelectGenre and ResetSelectedGenre only change state,
 * which shows at the next UpdateView.
 */
using UnityEngine;
using App.Data;
using App.Model;
using App.Widget;

namespace App.Controller
{
    public class TopController : AppController<TopController>
    {
        // Inspector
        public GameObject scrollVIewObj;        // ScrollView　のオブジェクト

        PCSoftList softList;
        RecommendList recommendList;
        PlayHistoryList playHistoryList;
        /// <summary>
        /// Public so MainController can reset it to release-date order.
        /// </summary>
        public PCSoftList.Order orderType;
        /// <summary>
        /// Null when no genre is chosen; it also decides which order OnSelectRecommendOrAtoZ picks.
        /// </summary>
        Genre selectedGenre;

        public void viewWillAppear()
        {
            Debug.Log("***** TopController viewWillAppear");
            NorridorApi.Instance.GetPCSoftList(GetPCSoftListCallback, false);
        }

        void Start()
        {
        }

        private void GetPCSoftListCallback(APIResponse response)
        {
            if(ValidateResponseWhileStartup(response)){
                softList = (PCSoftList)response;
                NorridorApi.Instance.GetRecommendList(GetRecommendListCallback, false);
            }
        }

        private void GetRecommendListCallback(APIResponse response)
        {
            if(ValidateResponseWhileStartup(response)){
                recommendList = (RecommendList)response;
                NorridorApi.Instance.GetPlayHistoryList(GetPlayHistoryListCallback, false);
            }
        }

        private void GetPlayHistoryListCallback(APIResponse response)
        {
            if(ValidateResponseWhileStartup(response)){
                playHistoryList = (PlayHistoryList)response;
                UpdateView();
            }
        }

        private void UpdateView()
        {
            ResetscrollViewPosition();

            // The genre name is used only for the log line.
            string title = selectedGenre != null ? selectedGenre.genre_name : "-";
            Debug.Log("### UpdaateView ### (orderType : " + orderType + ", selectedGenre : " + title + ")");
            GameTitleListView.Instance.Initialize(orderType, softList, recommendList, playHistoryList, selectedGenre);
            Loading.Close();
        }

        private void ResetscrollViewPosition()
        {
            UIPanel panel = scrollVIewObj.GetComponent<UIPanel>();
            // SpringPanel moves the panel back to the origin with strength 100 instead of jumping
            // there.
            SpringPanel.Begin(panel.gameObject, Vector3.zero, 100f);
        }

        // こちらの詳細から「新作から」を選択された時
        public void OnSelectNew()
        {
            orderType = PCSoftList.Order.ReleaseDate;
            // Redraws from the lists of the last fetch.
            UpdateView();
        }

        // こちらの詳細から「おすすめ」、もしくは「AtoZ」を選択された時
        public void OnSelectRecommendOrAtoZ()
        {
            // One button gives two orders: with no genre it picks RecommendScore, and with a
            // chosen genre it picks AtoZ.
            if(selectedGenre == null){
                orderType = PCSoftList.Order.RecommendScore;
            }else{
                orderType = PCSoftList.Order.AtoZ;
            }
            UpdateView();
        }

        // こちらの詳細から「プレイ履歴から」を選択された時
        public void OnSelectPlayHistory()
        {
            orderType = PCSoftList.Order.PlayDate;
            UpdateView();
        }

        // こちらの詳細から「ジャンル」を選択された時
        public void OnSelectGenre(Genre genre)
        {
            orderType = PCSoftList.Order.ReleaseDate;
            // Does not redraw here.
            selectedGenre = genre;
        }

        // ジャンルの選択状態をリセットする。（タイトル一覧に戻った時用）
        public void ResetSelectedGenre()
        {
            selectedGenre = null;
        }
    }
}
