/*
 * Shows a dialog for choosing how ProductsFragment sorts its products. When the view is built, the
 * radio button matching the current ProductsSort value is checked. Choosing either button writes
 * "newest" or "bestselling" to ProductsFragment's static loader, reloads the list through
 * ProductsFragment.RefreshData and closes the dialog, while the close button only dismisses it.
 */
using Android.OS;
using Android.Views;
using Android.Widget;

namespace BribeVia.Droid.Fragments
{
    public class ProductsSortFragment : Android.Support.V4.App.DialogFragment
    {
        Button _closeButton;

        public ProductsSortFragment() { }

        /// <summary>
        /// Builds the dialog with the given bundle as its Arguments, which Android keeps when it
        /// recreates the fragment.
        /// </summary>
        public static ProductsSortFragment NewInstance(Bundle bundle)
        {
            var fragment = new ProductsSortFragment();
            fragment.Arguments = bundle;
            return fragment;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            Dialog.SetTitle("Sort");

            View view = inflater.Inflate(Resource.Layout.products_sort, container, false);
            _closeButton = view.FindViewById<Button>(Resource.Id.closeButton);

            ArrayAdapter.CreateFromResource(
                    Activity, Resource.Array.distance_array, Android.Resource.Layout.SimpleSpinnerItem)
                    .SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);

            var newestRadio = view.FindViewById<RadioButton>(Resource.Id.newestRadioButton);
            var bestsellerRadio = view.FindViewById<RadioButton>(Resource.Id.bestsellerRadioButton);

            // Any other ProductsSort value, null included, leaves both buttons unchecked.
            switch (ProductsFragment.ProductItemLoader.ProductsSort)
            {
                case "newest":
                    newestRadio.Checked = true;
                    break;
                case "bestselling":
                    bestsellerRadio.Checked = true;
                    break;
                default:
                    break;
            }

            // The sort is set before RefreshData so the reload uses it; RefreshData is not
            // awaited, so the dialog closes while products are still loading.
            newestRadio.Click += delegate
            {
                ProductsFragment.ProductItemLoader.ProductsSort = "newest";
                ProductsFragment.RefreshData();
                Dismiss();
            };

            bestsellerRadio.Click += delegate
            {
                ProductsFragment.ProductItemLoader.ProductsSort = "bestselling";
                ProductsFragment.RefreshData();
                Dismiss();
            };

            _closeButton.Click += delegate
            {
                Dismiss();
            };

            return view;
        }
    }
}
