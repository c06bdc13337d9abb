/*
 * Bindable list entry that pairs a text item with a checked flag. Each setter raises
 * PropertyChanged with its property name, even when the value does not change. The constructors
 * set the fields directly and do not notify.
 */
using System.ComponentModel;

namespace Gardalix.AdminSettings.Models
{
    public class CheckedListItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;


        public CheckedListItem()
        {
        }
        /// <summary>
        /// When isChecked is left out, the item starts unchecked.
        /// </summary>
        public CheckedListItem(string item, bool isChecked = false)
        {
            this.item = item;
            this.isChecked = isChecked;
        }

        /// <summary>
        /// 名前を取得または設定します。
        /// </summary>
        private string item;
        public string Item
        {
            get
            {
                return this.item;
            }
            set
            {
                this.item = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Item"));
            }
        }
        private bool isChecked;
        public bool IsChecked
        {
            get
            {
                return this.isChecked;
            }
            set
            {
                this.isChecked = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsChecked"));
            }
        }
    }
}
