/*
 * Computes a property's visibility flag once, when the attribute is built: a "session,<bool>"
 * string argument is matched against the stored "TD_BTN_STOP_STATE" setting, and any other
 * argument leaves the property visible.
 */
using Bribebex.PBOXFAST.Infrastructure;
using System;
using System.Linq;

namespace Bribebex.PBOXFAST.Strategy
{
    [AttributeUsage(AttributeTargets.Property)]  
    public class IsVisibilityAttribute : Attribute
    {
        public IsVisibilityAttribute(object pram)
        {
            bool isvisibility=true;
            if(pram is string){
                if(pram.ToString().Contains(',') && pram.ToString().Split(',')[0]=="session")
                {
                    // Text after the first comma must parse as a Boolean; anything else, including
                    // an empty part, makes Convert.ToBoolean throw.
                    var login = Convert.ToBoolean(pram.ToString().Split(',')[1]);
                    var uiflag=SettingService.Read<bool>("TD_BTN_STOP_STATE");
                    // Visible only when the flag equals the setting, so "session,false" shows
                    // while the setting reads false.
                    if(uiflag){
                        isvisibility = login ==true?true:false;
                    }
                    else{
                        isvisibility = login ==false?true:false;
                    }
                } 
            }
            this.IsVisibility = isvisibility;
        }
        public bool IsVisibility { get; set; }
    }
}
