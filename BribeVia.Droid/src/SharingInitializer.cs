/*
 * Builds Android share-sheet intents for plain text and for outfit and product images. For an
 * image, the source bitmap is padded onto a white canvas, written as a PNG to the app's external
 * pictures folder, and exposed through a FileProvider URI. It is then sent with a caption made
 * from the title, the URL and fixed tags. The overloads that take no bitmap first download the
 * image with GetImageBitmapFromUrl, and share nothing when that returns null.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Java.Lang;
using NLog;
using BribeVia.Repository;
using Environment = Android.OS.Environment;
using String = System.String;

namespace BribeVia.Droid
{
    public class SharingInitializer
    {
        private readonly ILogger _logger = LogManager.GetLogger("SharingInitializer");

        public void ShareText(Context context, string content)
        {
            _logger.Info("Share text");

            var intent = new Intent();
            intent.SetAction(Intent.ActionSend);
            intent.SetType("text/plain");
            intent.PutExtra(Intent.ExtraText, content);
            intent.AddFlags(ActivityFlags.GrantReadUriPermission);
            context.StartActivity(Intent.CreateChooser(intent, "Share Outfit"));
        }

        public void ShareImage(Context context, string content, Bitmap b)
        {
            _logger.Info("Share outfit image");

            if (b != null)
            {
                // Every share writes to the same file name, so each call overwrites the image from
                // the previous one.
                var file = new Java.IO.File(
                    context.GetExternalFilesDir(Environment.DirectoryPictures),
                    "bribevia.png");

                using (var os = new FileStream(file.AbsolutePath, FileMode.Create))
                {
                    // PNG is lossless, so the quality hint of 100 has no effect on the output.
                    b.Compress(Bitmap.CompressFormat.Png, 100, os);
                }

                // The padded bitmap is disposed once it has been written, because the file is what
                // gets shared.
                b.Dispose();

                // The authority string must match a FileProvider declared in the app manifest, or
                // GetUriForFile throws.
                var fileUri = Android.Support.V4.Content.FileProvider.GetUriForFile(context,
                    "com.bribevia.fileProvider", file);

                var intent = new Intent();
                intent.SetAction(Intent.ActionSend);
                intent.SetType("image/*");
                intent.PutExtra(Intent.ExtraText, content);
                intent.PutExtra(Intent.ExtraStream, fileUri);
                // Lets the app that receives the intent read the content URI.
                intent.AddFlags(ActivityFlags.GrantReadUriPermission);
                context.StartActivity(Intent.CreateChooser(intent, "Share"));
            }
            else
            {
                System.Console.WriteLine("Bitmap is null");
            }
        }

        public void ShareOutfit(Context context, Repository.Outfit o, Bitmap bitmap)
        {
            _logger.Info("Save Outfit");

            const float SizeFactor = 1f;

            // With SizeFactor at 1 the canvas is a square whose side equals the source height.
            // Rgb565 has no alpha, so the white fill shows wherever the source does not cover the
            // canvas.
            var b = Bitmap.CreateBitmap((int)(bitmap.Height * SizeFactor), bitmap.Height, Bitmap.Config.Rgb565);
            var c = new Canvas(b);
            c.DrawColor(Color.White);

            // Centres the image horizontally. A 600x800 source gives an 800x800 canvas and left =
            // 100. A source wider than it is tall gives a negative left, so its sides fall outside
            // the canvas.
            var left = ((bitmap.Height * SizeFactor) - bitmap.Width) / 2;

            c.DrawBitmap(bitmap, left, 0, null);

            var content = o.Title + " @bribevia " + o.Url() + " #bribevia";

            ShareImage(context, content, b);
        }

        /// <summary>
        /// async void, so exceptions are not observable by the caller. A failed download gives a
        /// null bitmap, and then nothing is shared.
        /// </summary>
        public async void ShareOutfit(Context context, Repository.Outfit o)
        {
            var b = await GetImageBitmapFromUrl(o.ImageUrl());

            if (b != null)
                ShareOutfit(context, o, b);
        }

        public void ShareItem(Context context, ProductItem p, Bitmap bitmap)
        {
            _logger.Info("Share item");

            var width = bitmap.Width;
            var height = bitmap.Height;
            // The square's side is the larger dimension, so the whole source always fits.
            var size = height > width ? height : width;

            var b = Bitmap.CreateBitmap(size, size, Bitmap.Config.Rgb565);
            var c = new Canvas(b);
            c.DrawColor(Color.White);

            // The division is done in integers before the value becomes a float. A 500x301 source
            // gives size 500, l = 0 and t = 99.
            float l = (size - bitmap.Width) / 2;
            float t = (size - bitmap.Height) / 2;

            c.DrawBitmap(bitmap, l, t, null);

            var content = p.Title + " @bribevia " + p.Url() + " #bribevia";

            ShareImage(context, content, b);
        }

        public async void ShareItem(Context context, ProductItem p)
        {
            _logger.Info("Share item");

            // Uses the product's large image URL.
            var b = await GetImageBitmapFromUrl(p.Large_image);

            if (b != null)
                ShareItem(context, p, b);
        }

        /// <summary>
        /// Returns null when the download fails, the body is empty or decoding fails.
        /// </summary>
        public async Task<Bitmap> GetImageBitmapFromUrl(string url)
        {
            Bitmap imageBitmap = null;

            try
            {
                using (var client = new HttpClient())
                {
                    // GetByteArrayAsync throws on a non-success status, and the catch below turns
                    // that into a null return.
                    var imageBytes = await client.GetByteArrayAsync(url);

                    if (imageBytes != null && imageBytes.Length > 0)
                    {
                        imageBitmap = BitmapFactory.DecodeByteArray(imageBytes, 0, imageBytes.Length);
                    }
                }
            }
            catch (System.Exception e)
            {
                _logger.Error(e, "Get image bitmap from url failed: " + e.Message);
            }

            return imageBitmap;
        }
    }
}
