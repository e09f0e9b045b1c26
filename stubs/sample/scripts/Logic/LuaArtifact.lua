-- Sample main script (stand-in for the game's scripts). The server folder holds it in the
-- CryptUtils format; this is its plain source.
print("LuaArtifact: the main script ran")

local frames = 0
function Update(deltaTime, unscaledDeltaTime)
	frames = frames + 1
	if frames % 30 == 0 then
		print("LuaArtifact: frame " .. frames)
	end
end
