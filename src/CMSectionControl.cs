/*
 * Builds a rounded Frame that shows one checklist section: an optional title label, then one input
 * control per question, chosen by question type and given the matching answer from the active
 * checklist. Photo-required and defect-added notifications from the child controls are raised
 * again as this control's own events, so a parent page can subscribe once per section. An image
 * question changes the frame's own spacing, background and sizing and sets HasImageControl.
 * LayoutDefects passes a layout request on to the image controls in the stack.
 */
using DriverApp.Models;
using System;
using Xamarin.Forms;

namespace DriverApp
{
    public class CMSectionControl : Frame
    {
        public event EventHandler DefectAdded;

        StackLayout mStack = new StackLayout();

        VCSection mSection;

        Label mTitle = new Label();
        public bool HasImageControl { get; set; }

        /// <summary>
        /// Any exception thrown while building is passed to App.Api.MessageHandler rather than
        /// rethrown, so a failure can leave a partly built frame whose Content was never set.
        /// </summary>
        public CMSectionControl(bool ReadOnly, VCSection Section)
        {
            // LRow starts at 1 and goes up once per question, including questions that get no
            // control, so each control's row number matches its question's position.
            int LRow = 1;

            VCAnswer LAnswer;
            VCQuestionControl LControl = null;

            try
            {
                Margin = new Thickness(5, 0, 5, 5 );
                Padding = new Thickness(5, 10, 5, 15);
                mStack.Padding = new Thickness(0, 0, 0, 0);
                mSection = Section;
                CornerRadius = 5;

                if (!string.IsNullOrEmpty(mSection.Name))
                {
                    mTitle.Text = mSection.Name;
                    mStack.Children.Add(mTitle);
                }

                foreach (VCQuestion Q in Section.Questions)
                {
                    // List.Find returns null when no answer has this question ID, and that null is
                    // passed on to the control unchanged.
                    LAnswer = App.Api.ActiveChecklist.Answers.Find(x => x.Question == Q.ID);
                    LControl = null;

                    // A question type with no case here leaves LControl null, so the question is
                    // skipped but still uses up a row number.
                    switch (Q.QuestionType)
                    {
                        case QuestionTypeEnum.Number:
                            LControl = new VCNumericControl(ReadOnly, LAnswer);
                            break;
                        case QuestionTypeEnum.Levels:

                            LControl = new VCLevelsControl(ReadOnly, LAnswer, Q);
                            break;
                        case QuestionTypeEnum.YesNo:
                            LControl = new VCYesNoControl(ReadOnly, LAnswer, Q);
                            break;
                        case QuestionTypeEnum.YesNoOther:
                            LControl = new VCYesNoOtherControl(ReadOnly, LAnswer, Q);
                            break;
                        case QuestionTypeEnum.Text:
                            LControl = new VCTextControl(ReadOnly, LAnswer);
                            break;
                        case QuestionTypeEnum.TextArea:
                            LControl = new VCTextAreaControl(ReadOnly, LAnswer);
                            break;
                        case QuestionTypeEnum.Date:
                            LControl = new VCDateControl(ReadOnly, LAnswer);
                            break;
                        case QuestionTypeEnum.Time:
                            LControl = new VCTimeControl(ReadOnly, LAnswer);
                            break;
                        case QuestionTypeEnum.Percentage:
                            LControl = new VCPercentageControl(ReadOnly, LAnswer, Q);
                            break;
                        case QuestionTypeEnum.Image:
                            // Only image controls raise DefectAdded, so only they are hooked to
                            // the section's relay.
                            LControl = new VCImageControl(ReadOnly, LAnswer, Q.DefectPhoto);

                            ((VCImageControl)LControl).DefectAdded += CMSectionControl_DefectAdded;

                            // These settings override the frame styling set above; with several
                            // image questions the same values are simply applied again.
                            BackgroundColor = Color.Transparent;

                            HasImageControl = true;

                            Margin = new Thickness(0, 0, 0, 0);
                            Padding = new Thickness(5, 0,5, 10);

                            VerticalOptions = LayoutOptions.Fill;
                            mStack.VerticalOptions = LayoutOptions.FillAndExpand;

                            break;
                    }

                    if (LControl != null)
                    {
                        LControl.OnPhotoRequired += LControl_OnPhotoRequired;

                        mStack.Children.Add(LControl);
                        
                        // Grid.SetRow only records the row as an attached property; the
                        // StackLayout still shows children in the order they were added.
                        Grid.SetRow(LControl, LRow);

                        LControl.Prompt = Q.Name;
                    }

                    LRow++;
                }

                Content = mStack;


            }
            catch (Exception E)
            {
                App.Api.MessageHandler(E.Message);
            }
        }

        /// <summary>
        /// Relays the child's answer and defect unchanged; with no subscribers the request is
        /// dropped.
        /// </summary>
        private void LControl_OnPhotoRequired(VCAnswer Answer, DefectModel Defect)
        {
            if (PhotoRequired != null)
            {
                PhotoRequired(Answer, Defect);
            }
        }

        /// <summary>
        /// Forwards the original sender, so subscribers see the image control rather than this
        /// section as the source.
        /// </summary>
        private void CMSectionControl_DefectAdded(object sender, EventArgs e)
        {
            if (DefectAdded != null)
            {
                DefectAdded(sender, e);
            }
        }
        public event PhotoRequiredHandler PhotoRequired;

        /// <summary>
        /// Only VCImageControl children are laid out, and any exception is caught and ignored.
        /// </summary>
        public void LayoutDefects()
        {
            try
            {
                foreach (var Child in mStack.Children)
                {
                    if (Child is VCImageControl)
                    {
                        ((VCImageControl)Child).LayoutDefects();
                    }
                }
            }
            catch (Exception E)
            {

            }
        }
    }
}
