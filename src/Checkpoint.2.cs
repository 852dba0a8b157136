using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Farseer.Dynamics;
using Farseer.Factories;

namespace LorreNor.KingSwing
{
}
