// Written by hand in place of what the XAML compiler generates from LoginPage.xaml (the compiler runs only on
// Windows): load the markup, set the x:Name fields, attach the events.
using System;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace PrideNo.Gui.Views.Pages;

public sealed partial class LoginPage
{
    private Button clearUUButton;
    private ComboBox countryCodeBox;
    private ComboBox historyBox;
    private Button deleteHistoryButton;
    private TextBox captchaBox;
    private Button loginButton;
    private bool _contentLoaded;

    public void InitializeComponent()
    {
        if (_contentLoaded) return;
        _contentLoaded = true;
        Application.LoadComponent(this, new Uri("ms-appx:///src/Gui/Views/Pages/LoginPage.xaml"));
        clearUUButton = (Button)FindName(nameof(clearUUButton));
        countryCodeBox = (ComboBox)FindName(nameof(countryCodeBox));
        historyBox = (ComboBox)FindName(nameof(historyBox));
        deleteHistoryButton = (Button)FindName(nameof(deleteHistoryButton));
        captchaBox = (TextBox)FindName(nameof(captchaBox));
        loginButton = (Button)FindName(nameof(loginButton));
        clearUUButton.Click += OnClearUUClick;
        countryCodeBox.SelectionChanged += OnCountryCodeChanged;
        historyBox.SelectionChanged += OnHistoryChanged;
        deleteHistoryButton.Click += OnDeleteHistoryClick;
        loginButton.Click += OnLoginClick;
    }
}
