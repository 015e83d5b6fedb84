/*
 * Shows one branch's hall report. Each time the page appears, it fetches the rows for the report
 * and branch in the passed model. It then sums the amounts per sales type into the three button
 * captions and the overall totals, and binds the rows of the selected type to the list. The button
 * handlers only change the selected type and rebind from the rows already fetched, without a new
 * request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Valbeno.MobileApp.Services;
using Valbeno.MobileApp.Views.Reports;
using Valbeno.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valbeno.MobileApp.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DetailSubeSalon : ContentPage
	{
		ApiServices _apiServices = new ApiServices();
		SubeDetayPageModel _model = new SubeDetayPageModel();
		string selectedTip;
		public string SelectedTip
		{
			get
			{
				// An empty or whitespace value reads as "MASA", so the list starts on that type
				// before any button is pressed.
				if (string.IsNullOrWhiteSpace(selectedTip))
					return "MASA";

				return selectedTip;
			}
			set
			{
				selectedTip = value;
			}
		}
		List<SubeSalonModel> data = new List<SubeSalonModel>();
		List<SalonTipGroup> groupList = new List<SalonTipGroup>();
		public DetailSubeSalon()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Runs on every appearance, so returning to the page fetches the report again.
		/// </summary>
		protected async override void OnAppearing()
		{
			await GetSubeSalonRapor();
		}
		/// <summary>
		/// This constructor supplies the report and branch that GetSubeSalonRapor requests.
		/// </summary>
		public DetailSubeSalon(SubeDetayPageModel model)
		{
			InitializeComponent();
			_model = model;
			Title = model.SubeHasilatModel.SubeAdi.ToUpper();
			lblRaporBaslik.Text = model.ReportModel.Title.ToUpper();
		}
		async Task<bool> GetSubeSalonRapor()
		{
			using (UserDialogs.Instance.Loading("Şubeden Rapor Bekleniyor...", null, null, true))
			{
				try
				{
					data = await _apiServices.GetMobileReportResult<List<SubeSalonModel>>(new CreateRequestWAModel
					{
						MobileReportId = _model.ReportModel.Id,
						Parameters = "",
						SubeId = _model.SubeHasilatModel.SubeId
					});
					// TIP must match these strings exactly. Rows with any other TIP appear only in
					// the overall count and sum below. For example, MASA rows of 50 and 30 give a
					// caption showing 80 in "n" format.
					btnMasa.Text = string.Format("MASA ({0:n} ₺)", data.Where(a => a.TIP == "MASA").Sum(x => x.TUTAR));
					btnHizliSatis.Text = string.Format("HIZLI SATIŞ ({0:n} ₺)", data.Where(a => a.TIP == "HIZLI SATIŞ").Sum(x => x.TUTAR));
					btnPaketSatis.Text = string.Format("PAKET SATIŞ ({0:n} ₺)", data.Where(a => a.TIP == "PAKET SATIŞ").Sum(x => x.TUTAR));
					BindList();
					var toplam = data.Sum(x => x.TUTAR);
					lblAdetToplam.Text = string.Format("{0:n}", data.Count());
					lblMiktarToplam.Text = string.Format("{0:n} ₺", toplam);
				}
				catch (Exception ex)
				{
					// Any failure shows the full exception text, and the method still returns
					// true.
					await DisplayAlert("HATA", ex.ToString(), "Tamam");
				}
			}

			return true;
		}

		void btnMasa_Clicked(System.Object sender, System.EventArgs e)
		{
			SelectedTip = "MASA";
			BindList();
		}

		void btnHizliSatis_Clicked(System.Object sender, System.EventArgs e)
		{
			SelectedTip = "HIZLI SATIŞ";
			BindList();
		}

		void btnPaketSatis_Clicked(System.Object sender, System.EventArgs e)
		{
			SelectedTip = "PAKET SATIŞ";
			BindList();
		}

		private void BindList()
		{
			// The header holds the upper-cased type name and, for rows whose TIP equals
			// SelectedTip exactly, their count, amount sum and seated-count sum.
			var list = new SalonTipGroup(SelectedTip.ToUpper(), data.Where(a => a.TIP == SelectedTip).Count(), data.Where(a => a.TIP == SelectedTip).Sum(x => x.TUTAR), data.Where(a => a.TIP == SelectedTip).Sum(x => x.OTURAN_SAYI));
			list.AddRange(data.Where(a => a.TIP == SelectedTip).Select(x => new AdisyonDetay
			{
				AdisyonId = x.ADISYON_ID,
				AdisyonAd = x.ADISYON_AD,
				AcilisZamani = x.ACILIS_ZAMAN,
				Tutar = x.TUTAR,
				Personel = x.PERSONEL,
				SubeId = _model.SubeHasilatModel.SubeId.ToString(),
				Oturan = x.OTURAN_SAYI
			}).ToList());
			lstData.Bind(list);
		}
	}
}
