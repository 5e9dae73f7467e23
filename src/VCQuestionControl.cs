/*
 * Base grid for one question row: a prompt label in the left column and, in subclasses, an answer
 * input in the right column. It holds the answer model that subclasses write into, plus a
 * read-only flag that is fixed at construction. SetAnswer, Load, Prompt and OnPhotoRequired are
 * virtual so that subclasses can replace them. The base Load does nothing.
 */
using DriverApp.Models;
using Xamarin.Forms;

namespace DriverApp
{
    public class VCQuestionControl : Grid
	{
		protected Label mLabel;
		protected VCAnswer mAnswer;

		private bool mIsReadOnly;

        public virtual event PhotoRequiredHandler OnPhotoRequired;

        public VCQuestionControl(bool ReadOnly, VCAnswer Answer)
		{
			mIsReadOnly = ReadOnly;
			this.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });
			// Star widths of 1 and 2 give the prompt one third of the width and the answer area
			// two thirds.
			this.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(2, GridUnitType.Star) });
            // A single auto-height row sizes to the taller of the prompt and the answer control.
            this.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0, GridUnitType.Auto) });

            mAnswer = Answer;
            mLabel = new Label();

            mLabel.Margin = new Thickness(0, 0, 0, 0);
            mLabel.HorizontalOptions = LayoutOptions.Fill;
			mLabel.HorizontalTextAlignment = TextAlignment.Start;
            mLabel.VerticalOptions = LayoutOptions.FillAndExpand;
            mLabel.VerticalTextAlignment = TextAlignment.Center;
            

            this.Children.Add(mLabel);
			Grid.SetColumn(mLabel, 0);

            this.HorizontalOptions = LayoutOptions.FillAndExpand;
			this.VerticalOptions = LayoutOptions.FillAndExpand;
            this.Padding = new Thickness(0, 0, 0, 0);
            this.Margin = new Thickness(0, 0, 0, 0);
        }

        public bool IsReadOnly
        {
            get
            {
                return mIsReadOnly;
            }
        }

        public virtual string Prompt
		{
			get
			{
				return mLabel.Text;
			}
			set
			{
				mLabel.Text = value;
			}
		}

		/// <summary>
		/// The base version only replaces the stored answer. VCYesNoControl's override updates its
		/// buttons instead.
		/// </summary>
		public virtual void SetAnswer(VCAnswer Answer)
		{
			mAnswer = Answer;
		}

		public virtual void Load()
		{
            
        }
	}
}
