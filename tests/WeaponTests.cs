using UnityEngine;
using Xunit;

public class WeaponTests
{
	[Fact]
	public void TestSceneWeaponFireHurtsTheEnemy()
	{
		TestKit.Fresh();
		Host.Load(Program.BuildWeaponScene());
		Enemy enemy = GameObject.Find("Enemy").GetComponent<Enemy>();
		Host.Run(3f);
		Assert.True(enemy.health < enemy.GetMaxHealth());
		Assert.Empty(Host.Errors);
	}
}
