/*
 * Lists the product loader's items as cards with a checkbox, and reports each check or uncheck to
 * ProductsFragment with the item and its checkbox. The set of checked items lives in the adapter,
 * so binding can restore each card's checkbox when a view is recycled for another item.
 */
using System.Collections.Generic;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using FFImageLoading;
using FFImageLoading.Views;
using BribeVia.Droid.Fragments;
using BribeVia.Repository;
using BribeVia.Service;

namespace BribeVia.Droid.Adapters
{
    // Product cards of the Products tab: image, title and a checkbox that picks the product for the builder.
    public class ProductItemRecycleAdapter : RecyclerView.Adapter
    {
        readonly ProductItemLoader _loader;
        // Kept here so that a card bound again shows its product's check.
        readonly HashSet<ProductItem> _checked = new HashSet<ProductItem>();

        public ProductItemRecycleAdapter(ProductItemLoader loader)
        {
            _loader = loader;
        }

        public override int ItemCount => _loader.ProductItems.Count;

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.product_check_card, parent, false);
            var holder = new ProductItemCheckboxViewHolder(view)
            {
                Image = view.FindViewById<ImageViewAsync>(Resource.Id.productImage),
                Title = view.FindViewById<TextView>(Resource.Id.productTitle),
                Checkbox = view.FindViewById<CheckBox>(Resource.Id.productCheck)
            };
            // By the time Click fires, the checkbox already shows its new state, so Checked tells
            // whether the user just ticked or cleared it.
            holder.Checkbox.Click += (sender, e) =>
            {
                // The item is taken from the holder's current position, which follows recycling.
                var item = _loader.ProductItems[holder.AdapterPosition];
                if (holder.Checkbox.Checked)
                    _checked.Add(item);
                else
                    _checked.Remove(item);
                ProductsFragment.ProductItemCheckChange(item, holder.Checkbox);
            };
            return holder;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var item = _loader.ProductItems[position];
            var productHolder = (ProductItemCheckboxViewHolder)holder;
            productHolder.Title.Text = item.Title;
            // Set on every bind, since a recycled checkbox would otherwise keep the previous
            // item's tick.
            productHolder.Checkbox.Checked = _checked.Contains(item);
            ImageService.Instance.LoadUrl(AndroidUtils.ImageOf(item)).Into(productHolder.Image);
        }
    }
}
