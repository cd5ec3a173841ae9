-- Battle helpers the C# side calls.

-- Frames a ball's move is held after it hits a monster (PlayerBall.DisableBallInMove):
-- speed is the ball's speed, through is 1 when it passes through the monster, else 0.
-- A faster ball is held for fewer frames; a pass-through is held one frame longer.
function GLGetBallTime(speed, through)
    local frames = 4 - math.floor(speed / 20)
    if frames < 1 then
        frames = 1
    end
    if through == 1 then
        frames = frames + 1
    end
    return frames
end
