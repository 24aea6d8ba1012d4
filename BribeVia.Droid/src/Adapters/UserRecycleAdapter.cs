/*
 * Shows each user's name as a row and opens that user's profile on a tap, passing the user as a
 * JSON extra.
 */
using System.Collections.Generic;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using BribeVia.Repository;

namespace BribeVia.Droid.Adapters
{
    // A list of users by name; a tap opens the user's profile.
    public class UserRecycleAdapter : RecyclerView.Adapter
    {
        readonly List<User> _users;

        public UserRecycleAdapter(List<User> users)
        {
            _users = users;
        }

        public override int ItemCount => _users.Count;

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var context = parent.Context;
            var holder = new UserViewHolder(LayoutInflater.From(context).Inflate(Resource.Layout.user_item, parent, false));
            // The user is looked up at click time from the holder's current position, so a
            // recycled row opens the right profile.
            holder.Username.Click += (sender, e) => AndroidUtils.Open(context, typeof(ProfileActivity), "User", _users[holder.AdapterPosition]);
            return holder;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            ((UserViewHolder)holder).Username.Text = _users[position].Username;
        }

        class UserViewHolder : RecyclerView.ViewHolder
        {
            public TextView Username { get; }

            public UserViewHolder(View view) : base(view)
            {
                // The inflated view itself is the name label, so user_item's root must be a
                // TextView.
                Username = (TextView)view;
            }
        }
    }
}
