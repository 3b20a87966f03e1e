using System;
using Sunny.UI;

namespace Obsalin
{
    // The tools' form base: the work a tool starts, its hidden strings and the forms it opens.
    public class FrmWithCallBack : UIForm
    {
        public virtual void Start()
        {
        }

        public string SERT(string text) => Module1.SERT(text, 0);

        public T CreateFrmFast<T>(Account account) where T : UIForm => (T)Activator.CreateInstance(typeof(T), account);

        protected void OnSetupFormSuccess(Account account, object frmMenu)
        {
            Text = $"{Text} - {account.Name}";
        }
    }
}
