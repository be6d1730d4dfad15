using ObriTro;
using UnityEngine;
using Xunit;

public class FrameworkTests
{
    [Fact]
    public void ServiceGetMakesOneOfEachTypeOnTheKeptHost()
    {
        using (new GameRun(start: false))
        {
            SoundService sound = Service.Get<SoundService>();
            Assert.Same(sound, Service.Get<SoundService>());
            Assert.Same(sound.gameObject, Service.Get<PopupService>().gameObject);

            Host.Scenes = name => new string[0];
            UnityEngine.SceneManagement.SceneManager.LoadScene("AnotherScene");
            Host.Step();
            Assert.True(sound != null);
            Assert.Same(sound, Service.Get<SoundService>());
        }
    }
}
