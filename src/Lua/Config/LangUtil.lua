-- Texts by id, in the language SystemLanguage names.
local texts = require 'Data.Language'

local LangUtil = {}

function LangUtil.GetLanguageString(id)
    local row = texts[id]
    if row == nil then
        return ''
    end
    return row[SystemLanguage or 'Chinese'] or row.Chinese
end

return LangUtil
