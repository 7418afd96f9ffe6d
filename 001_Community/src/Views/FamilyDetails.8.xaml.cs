/*
 * Checks the family-member form when Save is tapped, and hands it to btnsaveNClose only if every
 * check passes. BtnSave_Clicked walks the fields from top to bottom. At the first failure it shows
 * an alert titled AppTitle, focuses the control at fault and returns, so the user is told of one
 * problem per tap. Text fields are checked for emptiness, then against a length cap, and most of
 * them against a pattern. Pickers must be past their first entry. EngCharRegex, jobsRegex,
 * mobiledigit and isMain belong to the class and are only read here.
 */
using System;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace Community.Views
{
    public partial class FamilyDetails : ContentPage
    {
        /// <summary>
        /// The checks run in a fixed order, and the first failing one ends the handler. A later
        /// field is looked at only once every field before it is valid.
        /// </summary>
        async private void BtnSave_Clicked(object sender, EventArgs e)
        {
            string callcenternumber = CallCenterInfo.GetCallCenterNumber(InitData.IntNatID);
            // Index 0 of each picker counts as no choice, as does -1 when nothing is selected:
            // SelectedIndex 0 fails this test and 1 passes.
            if (PicCity.SelectedIndex < 1)
            {
                // DisplayAlert is awaited, so Focus runs only after the user has closed the alert.
                // Every check below repeats this order of alert, focus and return.
                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrSelectCurrentPlace, "OK");
                PicCity.Focus();
                return;
            }
            if (PicRelation.SelectedIndex < 1)
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrSelectRelation, "OK");
                PicRelation.Focus();
                return;
            }
            // Each name part is checked in three steps: empty, longer than 18 characters, then
            // EngCharRegex. A 19-letter name is stopped by the length check and never reaches the
            // pattern. A value made only of spaces is not empty here, so EngCharRegex alone
            // decides whether it is accepted.
            if (firstname.Text == "")
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrEnterFirstName, "OK");
                firstname.Focus();
                return;
            }
            if (firstname.Text.Length > 18)
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrEnterFirstNameMax18, "OK");
                firstname.Focus();
                return;
            }
            // Regex.Match succeeds if the pattern matches anywhere in the text unless the pattern
            // is anchored, so what is rejected depends wholly on EngCharRegex.
            if (!Regex.Match(firstname.Text, EngCharRegex).Success)
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrEnterFirstNameEngOnly, "OK");
                firstname.Focus();
                return;
            }
            // The middle name follows the same empty, 18-character and pattern rule as the first
            // name.
            if (midname.Text == "")
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrEnterMiddleName, "OK");
                midname.Focus();
                return;
            }
            if (midname.Text.Length > 18)
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrEnterMiddleNameMax18, "OK");
                midname.Focus();
                return;
            }
            if (!Regex.Match(midname.Text, EngCharRegex).Success)
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrEnterMiddleNameEngOnly, "OK");
                midname.Focus();
                return;
            }
            if (lastname.Text == "")
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrEnterLastName, "OK");
                lastname.Focus();
                return;
            }
            if (lastname.Text.Length > 18)
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrEnterLastNameMax18, "OK");
                lastname.Focus();
                return;
            }
            if (!Regex.Match(lastname.Text, EngCharRegex).Success)
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrEnterLastNameEngOnly, "OK");
                lastname.Focus();
                return;
            }
            // A date picker still showing today counts as not set, so a member born today cannot
            // be saved. Any other date, past or future, passes.
            if (PicDOB.Date == DateTime.Today)
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrEnterDOB, "OK");
                PicDOB.Focus();
                return;
            }

            if (PicGender.SelectedIndex < 1)
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrSelectGender, "OK");
                PicGender.Focus();
                return;
            }
            // The birthplace allows up to 25 characters, seven more than the name parts. It is
            // still checked against EngCharRegex.
            if (BirthPlace.Text == "")
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrEnterBirthplace, "OK");
                BirthPlace.Focus();
                return;
            }
            if (BirthPlace.Text.Length > 25)
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrBirthplaceMax25, "OK");
                BirthPlace.Focus();
                return;
            }
            if (!Regex.Match(BirthPlace.Text, EngCharRegex).Success)
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrBirthplaceEngOnly, "OK");
                BirthPlace.Focus();
                return;
            }
            if (PicRelation.SelectedIndex < 1)
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrSelectRelation, "OK");
                PicRelation.Focus();
                return;
            }
            // Marital status must be chosen. Index 1 is the only chosen value that skips the
            // in-law checks below.
            if (PicMatStatus.SelectedIndex < 1)
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrSelectMaritalStatus, "OK");
                PicMatStatus.Focus();
                return;
            }

            // Any status past index 1 makes the in-law native place and the husband name required.
            // At index 2 or higher both are checked; at index 1 neither is.
            if (PicMatStatus.SelectedIndex > 1)
            {
                if (inlaw_native.Text == "")
                {
                    await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrNativeplace, "OK");
                    inlaw_native.Focus();
                    return;
                }
                if (inlaw_native.Text.Length > 25)
                {
                    await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrNativeplaceMax25, "OK");
                    inlaw_native.Focus();
                    return;
                }
                if (!Regex.Match(inlaw_native.Text, EngCharRegex).Success)
                {
                    await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrNativeplaceEngOnly, "OK");
                    inlaw_native.Focus();
                    return;
                }
                // The husband name has a 50-character cap and no pattern check, so unlike the
                // fields around it, it may hold any characters.
                if (husbandname.Text == "")
                {
                    await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrHusbandName, "OK");
                    husbandname.Focus();
                    return;
                }
                if (husbandname.Text.Length > 50)
                {
                    await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrHusbandNameMaxCharacter, "OK");
                    husbandname.Focus();
                    return;
                }
            }
            // The maternal home is required whatever the marital status, under the same
            // 25-character and pattern rule as the birthplace.
            if (maternalhome.Text == "")
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrMaternalhome, "OK");
                maternalhome.Focus();
                return;
            }
            if (maternalhome.Text.Length > 25)
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrMaternalhomeMax25, "OK");
                maternalhome.Focus();
                return;
            }
            if (!Regex.Match(maternalhome.Text, EngCharRegex).Success)
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrMaternalhomeEngOnly, "OK");
                maternalhome.Focus();
                return;
            }
            // The education type is a picker. The education text is free text under the empty,
            // 25-character and pattern rule.
            if (PicEducation_Type.SelectedIndex < 1)
            {

                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrEducationType, "OK");
                PicEducation_Type.Focus();
                return;
            }
            if (education.Text == "")
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrEducation, "OK");
                education.Focus();
                return;
            }
            if (education.Text.Length > 25)
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrEducationMax25, "OK");
                education.Focus();
                return;
            }
            if (!Regex.Match(education.Text, EngCharRegex).Success)
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrEducationEngOnly, "OK");
                education.Focus();
                return;
            }
            if (PicOccupation.SelectedIndex < 1)
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrSelectOccupation, "OK");
                PicOccupation.Focus();
                return;
            }

            // Occupations past index 1 require a company and a designation; index 1 requires
            // neither. The company is capped at 50 characters and checked against the pattern. The
            // designation is only capped at 25 characters.
            if (PicOccupation.SelectedIndex > 1)
            {
                if (JobCompany.Text == "")
                {
                    await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrCompanyName, "OK");
                    JobCompany.Focus();
                    return;
                }
                if (JobCompany.Text.Length > 50)
                {
                    await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrCompanyNameMaxCharacter, "OK");
                    JobCompany.Focus();
                    return;
                }
                if (!Regex.Match(JobCompany.Text, EngCharRegex).Success)
                {
                    await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrCompanyNameEngOnly, "OK");
                    JobCompany.Focus();
                    return;
                }

                if (JobDesignation.Text == "")
                {
                    await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrDesignation, "OK");
                    JobDesignation.Focus();
                    return;
                }
                if (JobDesignation.Text.Length > 25)
                {
                    await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrDesignationMax25, "OK");
                    JobDesignation.Focus();
                    return;
                }
            }
            // The address allows up to 150 characters and is not checked against any pattern, so
            // digits and punctuation pass here.
            if (peraddr.Text == "")
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrEnterAddress, "OK");
                peraddr.Focus();
                return;
            }
            if (peraddr.Text.Length > 150)
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrEnterAddressMax150, "OK");
                peraddr.Focus();
                return;
            }
            // The area is required and capped at 50 characters, with no pattern check.
            if (perarea.Text == "")
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrArea, "OK");
                perarea.Focus();
                return;
            }
            if (perarea.Text.Length > 50)
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrEnterAreaMaxCharacter, "OK");
                perarea.Focus();
                return;
            }
            if (PicCity.SelectedIndex < 1)
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrSelectCurrentPlace, "OK");
                PicCity.Focus();
                return;
            }
            // The PIN code is only required and capped at 10 characters. Nothing checks that it is
            // numeric, so letters pass.
            if (perpin.Text == "")
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrPinCode, "OK");
                perpin.Focus();
                return;
            }

            if (perpin.Text.Length > 10)
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrPinCodeMaxCharacter, "OK");
                perpin.Focus();
                return;
            }
            // The mobile number must pass three tests in order: no space, exactly mobiledigit
            // characters, then Utilities.ValidateMobileNo. With mobiledigit 10, "98765 4321" is
            // refused for its space before its length is looked at, and "987654321" is refused for
            // having 9 characters.
            if (mobileno.Text == "")
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrEnterMobileNo, "OK");
                mobileno.Focus();
                return;
            }
            if (mobileno.Text.Contains(" "))
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrValidMobileNo, "OK");
                mobileno.Focus();
                return;
            }
            // The length counts every character, so a number typed with a leading + and country
            // code is longer than mobiledigit and is refused here.
            if (mobileno.Text.Length != mobiledigit)
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrEnterValidMobileNo, "OK");
                mobileno.Focus();
                return;
            }
            // Only this last test clears the field before focusing it. The earlier tests leave the
            // typed number in place for correction.
            if (!Utilities.ValidateMobileNo(mobileno.Text))
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrEnterValidMobileNo, "OK");
                mobileno.Text = "";
                mobileno.Focus();
                return;
            }

            // The alternate number is optional: null or empty skips it. Otherwise it must pass the
            // same three tests as the main number, though a failure here keeps the text.
            if (alternateno.Text != "" && alternateno.Text != null)
            {
                if (alternateno.Text.Contains(" "))
                {
                    // This message is a literal rather than a resource, so it does not follow the
                    // chosen culture.
                    await DisplayAlert(Community.AppResources.Resources.AppTitle, "પૈક્લ્પિક મોબાઈલ નં. માં સ્પેસ કે સ્પેસિયલ કેરેક્ટર ન હોવું જોઈએ", "OK");
                    alternateno.Focus();
                    return;
                }
                else if (alternateno.Text.Length != mobiledigit)
                {
                    await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrEnterValidAlternateMobileNo, "OK");
                    alternateno.Focus();
                    return;
                }
                else if (!Utilities.ValidateMobileNo(alternateno.Text))
                {
                    await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrEnterValidAlternateMobileNo, "OK");
                    alternateno.Focus();
                    return;
                }
            }

            // The e-mail address is optional. When one is given, CrossFirebase.Email.Validate
            // alone decides whether it is accepted.
            if (emailid.Text != "" && emailid.Text != null)
            {
                if (!CrossFirebase.Email.Validate(emailid.Text))
                {
                    await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrValidEmailID, "OK");
                    emailid.Focus();
                    return;
                }
            }
            



            //Business Info Validation
            if (PicCountry.SelectedItems.Count == 0)
            {
                // The country and the community area are required even when the business info is
                // skipped. Each needs at least one item in SelectedItems. Their messages are
                // English literals, not resources.
                await DisplayAlert(Community.AppResources.Resources.AppTitle, "Please Select Country", "OK");
                PicCountry.Focus();
                return;
            }

            if (PicCommunityAreaTitle.SelectedItems.Count == 0)
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, "Please Select Any Category", "OK");
                PicCommunityAreaTitle.Focus();
                return;
            }

            // Ticking CHK_SkipBusinessInfo skips the whole business block, its category included.
            if (!CHK_SkipBusinessInfo.IsChecked)
            {
                if (PicCategory.SelectedIndex < 1)
                {
                    await DisplayAlert(Community.AppResources.Resources.AppTitle, "Please Select Category", "OK");
                    PicCategory.Focus();
                    return;
                }
                if (businessname.Text == "")
                {
                    await DisplayAlert(Community.AppResources.Resources.AppTitle, "Please Enter Business Name", "OK");
                    businessname.Focus();
                    return;
                }
                if (businessname.Text.Length > 50)
                {
                    await DisplayAlert(Community.AppResources.Resources.AppTitle, "Business Name Should Not be Maximum Characters", "OK");
                    businessname.Focus();
                    return;
                }
                // The business name is tested with jobsRegex, not EngCharRegex, so the characters
                // it allows can differ from those of the personal fields.
                if (!Regex.Match(businessname.Text, jobsRegex).Success)
                {
                    await DisplayAlert(Community.AppResources.Resources.AppTitle, "Business Name Should contain only alphabet", "OK");
                    businessname.Focus();
                    return;
                }
                // The description and the business address are required only while both
                // PicNewFamily and PicNewNative are hidden. If either one is visible, both fields
                // may be left empty.
                if (PicNewFamily.IsVisible == false && PicNewNative.IsVisible == false)
                {
                    if (description.Text == "")
                    {
                        await DisplayAlert(Community.AppResources.Resources.AppTitle, "Please Enter Business Description", "OK");
                        description.Focus();
                        return;
                    }
                    // The business address reuses the personal address message ErrEnterAddress but
                    // has no length or pattern check.
                    if (businessaddress.Text == "")
                    {
                        await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrEnterAddress, "OK");
                        businessaddress.Focus();
                        return;
                    }

                }

            }

            // This is the only way out of the handler that saves: it is reached only after every
            // check above has passed.
            btnsaveNClose(2, isMain);
        }
    }
}
