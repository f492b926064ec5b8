using UnityEngine;
using Xunit;

namespace Pangolin.Tests
{
    public class ImageSymbolTest : EngineTest
    {
        [Fact]
        public void ShowsTheSpriteBoundToIt()
        {
            ImageSymbol symbol = Object.Instantiate(Resources.Load<ImageSymbol>("UITest/ImageSymbol"));
            Sprite sprite = Resources.Load<Sprite>("Sprites/Vehicles/Starter");

            symbol.Sprite = sprite;

            Assert.Same(sprite, symbol.ImageObject.sprite);
        }
    }
}
