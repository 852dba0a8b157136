/*
 * Lists the game modes as an enum whose default zero value is None, so an unset GameMode field
 * reads as no mode.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using LorreNor.KingSwing.Audio;
using LorreNor.KingSwing.HighScores;
using LorreNor.KingSwing.Input;
using LorreNor.KingSwing.UI;
using Color = Microsoft.Xna.Framework.Color;
using SysMath = System.Math;

namespace LorreNor.KingSwing
{
    /// <summary>
    /// Implicit values run None 0 to Ropes 3, so casting to HighscoreTable matches by name only for
    /// TimeAttack, which is 2 in both.
    /// </summary>
    public enum GameMode
    {
        None,
        Endless,
        TimeAttack,
        Ropes
    }
}
