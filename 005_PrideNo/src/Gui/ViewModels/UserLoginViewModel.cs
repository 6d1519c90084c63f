/*
 * Backs a phone-number login screen. It loads saved phone history from the user-info service,
 * fetches country codes and requests a verification code, then counts down sixty seconds before a
 * resend is offered. It posts the code for a token, which it hands to UserViewModel. Each
 * successful login adds the number to a history of at most five entries and writes the history
 * back to the user-info service. It also checks a one-time token held by the token service and
 * reports the phone behind it when the server says that phone is not registered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using PrideNo.Models;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using CommunityToolkit.Mvvm.Input;
using Common.Extensions;
using Common.Net;
using System.Collections.ObjectModel;
using Microsoft.UI;
using static System.Net.Mime.MediaTypeNames;
using Common;

namespace PrideNo.Gui.ViewModels
{
    [ObservableObject]
    public partial class UserLoginViewModel
    {
        [ObservableProperty]
        private ObservableCollection<string> _historyPhones;

        [ObservableProperty]
        private ObservableCollection<CtCode> _countryCodes;

        [ObservableProperty]
        private string _ctCode;

        [ObservableProperty]
        private string _phoneNumber;

        [ObservableProperty]
        private string? _displayPhone;

        [ObservableProperty]
        private int _tick;

        [ObservableProperty]
        private string? _resentHint;

        [ObservableProperty]
        private string? _tipsText;

        [ObservableProperty]
        private bool _uuLaunch;

        [ObservableProperty]
        private string _uuPhone;

        [ObservableProperty]
        private string? _displayUUPhone;

        /// <summary>
        /// Replaced on every SetTickTock call, so at most one running timer decrements Tick.
        /// </summary>
        DispatcherTimer _ticktock;
        public UserLoginViewModel()
        {
            this.CtCode = Locales.Chinaction_Code;
            var phones = App.GetService<Common.Interface.IUserInfoReader, Services.UserInfoProvider>().Phones;
            // A null or empty saved list still yields a non-null collection, so the Remove,
            // MoveItem and Count calls below never meet null.
            if (phones.IsNullOrEmpty())
            {
                this.HistoryPhones = new ObservableCollection<string>();
            }
            else
            {
                this.HistoryPhones = new ObservableCollection<string>(phones);
            }
        }

        public void SetTickTock()
        {
            // The hint is set at once because the first Tick event fires only after one second; it
            // shows 60, then 59 after the first tick.
            this.Tick = 60;
            // Stopping the old timer keeps a second send from running two countdowns that would
            // decrement Tick twice per second.
            this._ticktock?.Stop();
            this._ticktock = new DispatcherTimer();
            this._ticktock.Interval = TimeSpan.FromSeconds(1);
            this.ResentHint = Locales.Resent_Seconds_Button + this.Tick.ToString() + Locales.Seconds_Suffix;
            this._ticktock.Tick += Ticktock_Tick;
            this._ticktock.Start();
        }

        public void ResetTickTock()
        {
            this._ticktock?.Stop();
            this.Tick = 0;
        }

        private void Ticktock_Tick(object sender, object e)
        {
            // After 60 ticks Tick reaches 0, the hint switches to the resend text and the timer
            // stops, so Tick does not go negative.
            this.Tick--;
            if (this.Tick > 0)
            {
                this.ResentHint = Locales.Resent_Seconds_Button + this.Tick.ToString() + Locales.Seconds_Suffix;
            }
            else
            {
                this.ResentHint = Locales.Resent_Verification_Button;
                this._ticktock.Stop();
            }
        }

        public void DeleteHistory(string phoneNumber)
        {
            this.HistoryPhones.Remove(phoneNumber);
            // Removing a number that is not in the list changes nothing, but the list is still
            // written back.
            if (this.HistoryPhones.IsNullOrEmpty())
            {
                this.HistoryPhones = new ObservableCollection<string>();
            }
            App.GetService<Common.Interface.IUserInfoReader, Services.UserInfoProvider>().Phones = this.HistoryPhones.ToArray();
        }

        public void AddHistoryPhone(string phoneNumber)
        {
            this.HistoryPhones.MoveItem(phoneNumber, 0, true);
            // Drops entries from the end until five remain; a history of six entries loses its
            // last one.
            while (this.HistoryPhones.Count > 5)
            {
                this.HistoryPhones.RemoveLast();
            }
            // Both the current phone and the trimmed list are saved, so the next constructor call
            // sees the same order.
            App.GetService<Common.Interface.IUserInfoReader, Services.UserInfoProvider>().Phone = phoneNumber;
            App.GetService<Common.Interface.IUserInfoReader, Services.UserInfoProvider>().Phones = this.HistoryPhones.ToArray();
        }

        [RelayCommand]
        async Task SyncCtCodes()
        {
            var resp = await App.GetService<Net.EngineClient>().GetCtCodes();
            if (resp.IsSuccess)
            {
                // On failure CountryCodes keeps its previous value, which stays null if no fetch
                // has succeeded.
                this.CountryCodes = new ObservableCollection<CtCode>(resp.Data);
            }
        }

        /// <summary>Asks the server to send a login code to the phone number.</summary>
        [RelayCommand]
        async Task SendCaptcha()
        {
            var resp = await App.GetService<Net.EngineClient>().PostPhoneCaptchas(this.CtCode, this.PhoneNumber);
            // The countdown starts only after the server accepts the request. A failure shows the
            // server message and leaves any running countdown alone.
            if (resp.IsSuccess) this.SetTickTock();
            else this.TipsText = resp.ErrMsg;
        }

        /// <summary>Exchanges the phone number and the code sent to it for the user's token: signed in.</summary>
        [RelayCommand]
        async Task Login(string captcha)
        {
            var resp = await App.GetService<Net.EngineClient>().PostVerifyToken(this.CtCode, this.PhoneNumber, captcha, Helpers.DeviceInfoHelper.GetDeviceInfoForH5());
            // On failure neither the history nor the token changes.
            if (!resp.IsSuccess)
            {
                this.TipsText = resp.ErrMsg;
                return;
            }
            // The number is recorded in the history before the token is saved.
            this.AddHistoryPhone(this.PhoneNumber);
            await App.GetService<UserViewModel>().SaveTokenInfoCommand.ExecuteAsync(resp.Data);
        }

        public void ClearUULoginStatus()
        {
            this.UuLaunch = false;
            this.UuPhone = string.Empty;
            this.DisplayUUPhone = string.Empty;
            // Clearing the stored token makes later CheckUUloginStatusAsync calls return without
            // contacting the server.
            App.GetService<Common.Interface.IUserTokenReader, Services.UserTokenProvider>().UUOnceToken = string.Empty;
        }

        public async Task CheckUUloginStatusAsync()
        {
            var token = App.GetService<Common.Interface.IUserTokenReader, Services.UserTokenProvider>().UUOnceToken;
            // A null or empty token leaves every property unchanged.
            if (!token.IsNullOrEmpty())
            {
                var result = await App.GetService<Net.EngineClient>().CheckOnceToken(token);
                if (result.IsSuccess)
                {
                    if (!result.Data.IsRegistered)
                    {
                        this.UuLaunch = true;
                        this.UuPhone = result.Data.Phone;
                        // A null phone gives an empty display string rather than null.
                        this.DisplayUUPhone = this.UuPhone?.ConfusePhoneNumber() ?? string.Empty;
                    }
                    else
                    {
                        this.ClearUULoginStatus();
                    }
                }
                else
                {
                    // Other error codes keep the token and the current state, so a later check can
                    // try it again.
                    if (result.ErrCode == ApiErrors.CODE_ONCE_TOKEN_USED || result.ErrCode == ApiErrors.CODE_ONCE_TOKEN_INVALID)
                    {
                        this.ClearUULoginStatus();
                    }
                }
            }
        }
    }
}
