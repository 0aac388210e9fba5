/*
 * Exposes the model's fields and events to views and drives the startup chain. Model
 * initialization triggers verification, and either a successful verification or a successful
 * registration triggers login. Failed logins are retried after five seconds. Activity reporting
 * runs on a timer while earning is on. Most other members forward straight to MainModel.
 */
using System.Collections.Generic;
using UnityEngine;
using Evledex.MVC;

public class MainController : ControllerBase<MainModel, MainData>
{
    /// <summary>
    /// Seconds between activity reports. InvokeRepeating reads this only when Earn(true) runs, so a
    /// change takes effect on the next start.
    /// </summary>
    [SerializeField] float activityDuration = 60;
    public IViewField<string> PromoCode {
        get {
            return model.PromoCode;
        }
    }

    public IViewField<string> PaymentInfo {
        get {
            return model.PaymentInfo;
        }
    }

    public IViewField<int> UsersInvited {
        get {
            return model.UsersInvited;
        }
    }

    public IViewField<float> CurrencyEarned {
        get {
            return model.CurrencyEarned;
        }
    }

    public IViewField<float> CurrencyModifier {
        get {
            return model.CurrencyModifier;
        }
    }

    public IViewField<int> PaymentInfoSent {
        get {
            return model.PaymentInfoSent;
        }
    }

    public IViewEvent OnInitialized {
        get {
            return model.OnInitialized;
        }
    }

    public IViewEvent OnVerificationFailed {
        get {
            return model.OnVerificationFailed;
        }
    }

    public IViewEvent OnVerificationSuccess {
        get {
            return model.OnVerificationSuccess;
        }
    }

    public IViewEvent OnRegisterFailed {
        get {
            return model.OnRegisterFailed;
        }
    }

    public IViewEvent OnRegisterSuccess {
        get {
            return model.OnRegisterSuccess;
        }
    }

    public IViewEvent OnLoginFailed {
        get {
            return model.OnLoginFailed;
        }
    }

    public IViewEvent OnLoginSuccess {
        get {
            return model.OnLoginSuccess;
        }
    }

    public IViewEvent OnUpdateActivityFailed {
        get {
            return model.OnUpdateActivityFailed;
        }
    }

    public IViewEvent OnUpdateActivitySuccess {
        get {
            return model.OnUpdateActivitySuccess;
        }
    }

    public void SetInvitationPromoCode(string val) {
        model.SetInvitationPromoCode(val);
    }

    public void SetPaymentInfo(string val) {
        model.SetPaymentInfo(val);
    }

    public void SendPaymentInfo() {
        model.SendPaymentInfo();
    }

    public List<CurrencyHistory.DayData> GetHistoryData() {
        return model.GetHistoryData();
    }

    void Verify() {
        model.VerifyUser();
    }

    public void RegisterWithPromoCode() {
        model.RegisterWithPromoCode();
    }

    public void Login() {
        model.Login();
    }

    /// <summary>
    /// Zero delay sends the first activity update at once, then one every activityDuration seconds.
    /// Each Earn(true) call adds its own repeating invocation, and Earn(false) cancels all of them
    /// by method name.
    /// </summary>
    public void Earn(bool val) {
        if(val) {
            InvokeRepeating("UpdateActivity", 0, activityDuration);
        } else {
            CancelInvoke("UpdateActivity");
        }
    }

    public void SendPromo() {
        model.SendPromo();
    }

    /// <summary>
    /// Login is invoked by its name string, so renaming it breaks the retry. Because each failure
    /// re-arms this, login repeats every five seconds until it succeeds.
    /// </summary>
    void RetryLogin() {
        const float RETRY_DELAY = 5;
        Invoke("Login", RETRY_DELAY);
    }

    void UpdateActivity() {
        model.UpdateActivity();
    }

    public void RegisterSimple() {
		model.RegisterSimple();
    }

    void Start() {
        // Disables screen sleep for the whole app, not just this object.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    void OnEnable()
    {
        // Added here and removed in OnDisable in matching pairs, so re-enabling the object never
        // registers a listener twice.
        model.OnInitialized.AddListener(Verify);
        model.OnVerificationSuccess.AddListener(Login);
        model.OnRegisterSuccess.AddListener(Login);
        model.OnLoginFailed.AddListener(RetryLogin);
    }
    
    void OnDisable()
    {
        model.OnInitialized.RemoveListener(Verify);
        model.OnVerificationSuccess.RemoveListener(Login);
        model.OnRegisterSuccess.RemoveListener(Login);
        model.OnLoginFailed.RemoveListener(RetryLogin);
    }
}
