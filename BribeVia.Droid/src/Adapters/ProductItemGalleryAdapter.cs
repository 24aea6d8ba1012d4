using System.Collections.Generic;
using Android.Content;
using Android.Support.V4.View;
using Android.Views;
using Android.Widget;
using FFImageLoading;
using FFImageLoading.Views;
using BribeVia.Repository;

namespace BribeVia.Droid.Adapters
{
    // The pages of a builder section: page 20 shows the first item and the pages run round the
    // items both ways from it.
    public class ProductItemGalleryAdapter : PagerAdapter
    {
        const int FirstItemPage = 20;
        const int Pages = 1000;
        readonly Context _context;
        readonly List<ProductItem> _items;

        public ProductItemGalleryAdapter(Context context, List<ProductItem> items)
        {
            _context = context;
            _items = items;
        }

        public override int Count => _items.Count == 0 ? 0 : Pages;

        static int IndexAt(int page, int count) => ((page - FirstItemPage) % count + count) % count;

        public ProductItem GetItem(int page)
        {
            return _items.Count == 0 ? null : _items[IndexAt(page, _items.Count)];
        }

        // Inserts the item so that the given page shows it.
        public void AddView(ProductItem item, int page)
        {
            _items.Insert(IndexAt(page, _items.Count + 1), item);
        }

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            var item = GetItem(position);
            var view = LayoutInflater.From(_context).Inflate(Resource.Layout.gallery_item, container, false);
            view.FindViewById<TextView>(Resource.Id.galleryTitle).Text = item.Title;
            ImageService.Instance.LoadUrl(AndroidUtils.ImageOf(item)).Into(view.FindViewById<ImageViewAsync>(Resource.Id.galleryImage));
            container.AddView(view);
            return view;
        }

        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            container.RemoveView((View)@object);
        }

        public override bool IsViewFromObject(View view, Java.Lang.Object @object)
        {
            return view == @object;
        }

        // Every page is built again on a change, so inserted items show at once.
        public override int GetItemPosition(Java.Lang.Object @object)
        {
            return PositionNone;
        }
    }
}
